// dotnet run --project stubs/Services -- --urls http://127.0.0.1:5080 (settings in appsettings.json)
Services.ServicesApp.Build(args).Run();
