using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Quarovan.MStab.IO.Classic;
using Quarovan.Stability;

/// <summary>
/// Converts a classic .sti file into a stability model, or imports a classic .geo file into a new
/// model, and prints the model as indented JSON.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: ClassicImport <file.sti | file.geo>");
            return 2;
        }

        object model;
        if (args[0].ToLower().EndsWith(".geo"))
        {
            var stabilityModel = new StabilityModel();
            new Converter().ImportGeoDataFromClassicGeoFile(stabilityModel, args[0]);
            model = stabilityModel;
        }
        else
        {
            model = new ClassicMstabConvertor().ConvertProject(args[0]);
        }

        if (model == null)
        {
            Console.Error.WriteLine("Could not convert " + args[0] + ": the result is null.");
            return 1;
        }

        var options = new JsonSerializerOptions
        {
            WriteIndented = true,
            ReferenceHandler = ReferenceHandler.IgnoreCycles,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        Console.WriteLine(JsonSerializer.Serialize(model, model.GetType(), options));
        return 0;
    }
}
