// Stand-in for the automation web service (an ASMX service on a web server), which is not to
// be had here. SoapCore answers the SOAP calls of MiteVex's proxy at the path of the form's
// default Server URL; start it with --urls to choose the address.
using SoapCore;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSoapCore();
builder.Services.AddSingleton<AutomationService>();

var app = builder.Build();
((IApplicationBuilder)app).UseSoapEndpoint<AutomationService>(
    "/garretra.Services/AutomationService.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
app.Run();
