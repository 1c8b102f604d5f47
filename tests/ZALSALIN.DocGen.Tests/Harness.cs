using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xunit;
using ZALSALIN.DocGen.Utility;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program's view models here, where WPF is not installed: the few WPF types their
/// signatures name are made empty at run time, and view models are made without their
/// constructors (which start WPF), with their logger set.
/// </summary>
internal static class Harness
{
    [ModuleInitializer]
    internal static void Init()
    {
        AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            new AssemblyName(e.Name).Name == "PresentationFramework" ? EmptyWpf.Value : null;
    }

    private static readonly Lazy<Assembly> EmptyWpf = new Lazy<Assembly>(() =>
    {
        var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
        var module = assembly.DefineDynamicModule("PresentationFramework");
        module.DefineType("System.Windows.Documents.FixedDocumentSequence", TypeAttributes.Public).CreateType();
        module.DefineType("System.Windows.Application", TypeAttributes.Public).CreateType();
        var result = module.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int));
        result.DefineLiteral("None", 0);
        var resultType = result.CreateType();
        // A message box fails the test with its text.
        var box = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
        var il = box.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, resultType, new[] { typeof(string) }).GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Newobj, typeof(InvalidOperationException).GetConstructor(new[] { typeof(string) }));
        il.Emit(OpCodes.Throw);
        box.CreateType();
        return assembly;
    });

    /// <summary>A new empty data folder, set as Settings.FileSaveLocation.</summary>
    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "docgen-" + Guid.NewGuid().ToString("N"));
        SetSaveLocation(dir);
        return dir;
    }

    public static void SetSaveLocation(string dir)
    {
        var settings = (ApplicationSettingsBase)typeof(FileControl).Assembly.GetType("ZALSALIN.DocGen.Properties.Settings")
            .GetProperty("Default").GetValue(null);
        settings["FileSaveLocation"] = dir;
    }

    public static T Make<T>() where T : class
    {
        var vm = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
        Set(vm, "log", log4net.LogManager.GetLogger(typeof(Harness)));
        return vm;
    }

    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>Calls a private method, waiting for it when it returns a task.</summary>
    public static object Call(object target, string method, params object[] args)
    {
        try
        {
            object result = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
            if (result is Task task)
                task.GetAwaiter().GetResult();
            return result;
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }
}
