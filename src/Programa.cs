// Arranque: carga el módulo como el anfitrión y ejecuta la operación args[0] sobre la entrada estándar.
using System;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Dalrazo.Bd.Servicios;
using Dalrazo.CasosDeUso.Atributos;
using Dalrazo.Captura.Api.CasosDeUso.Abstracciones.Recogida;
using Dalrazo.Captura.Api.Repositorios.Abstracciones;
using Dalrazo.Captura.Api.Repositorios.ProcesosDalrazo;

var constructor = Host.CreateApplicationBuilder();
var modulo = new Modulo();
// Both module hooks get new empty option objects; services are configured before the application.
modulo.ConfiguraServicios(new(), constructor.Configuration, constructor.Environment.EnvironmentName);
modulo.ConfiguraAplicacion(new(), constructor.Environment);
foreach (var tipo in typeof(Modulo).Assembly.GetTypes())
{
    // Each attribute adds the descriptor it builds for the type, so a type with several attributes
    // is registered once per attribute.
    foreach (var atributo in tipo.GetCustomAttributes<RepositorioAttribute>())
    {
        constructor.Services.Add(atributo.Descriptor(tipo));
    }
}
// Scoped: one instance per scope, disposed when `ambito` is disposed.
constructor.Services.AddScoped<IUnidadDeTrabajo, UnidadDeTrabajo>();
using var anfitrion = constructor.Build();
using var ambito = anfitrion.Services.CreateScope();
var repositorio = ambito.ServiceProvider.GetRequiredService<ICapturaRepositorio>();
// All of standard input is read before dispatch. A missing `args[0]` throws before any database
// work starts.
var entrada = Console.In.ReadToEnd();
int? id;
String error;
// `integrar` and `bono` return without printing id or error, and an unknown operation prints
// nothing. Only `consumo` and `lote` reach the final line, which is why `id` and `error` are
// always assigned there.
switch (args[0])
{
    case "integrar":
        // Trimming drops the trailing newline from piped input, so it does not become part of the
        // external id.
        Console.WriteLine(repositorio.Integrar(entrada.Trim()));
        return;
    case "bono":
        repositorio.InsertarBono(JsonSerializer.Deserialize<Bono>(entrada));
        return;
    case "consumo":
        repositorio.InsertarConsumo(JsonSerializer.Deserialize<ConsumoMaterial>(entrada), out id, out error);
        break;
    case "lote":
        repositorio.InsertarLoteMaterial(JsonSerializer.Deserialize<LoteMaterial>(entrada), out id, out error);
        break;
    default:
        return;
}
Console.WriteLine($"id: {id}, error: {error}");
