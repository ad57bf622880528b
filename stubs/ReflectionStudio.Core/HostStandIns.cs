// Stand-in for the host shell's framework (ReflectionStudio.Core), which no registry serves:
// only the types AB50 uses, doing the plainest work that lets its code run.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>Stand-in for the host's document base: a plain UserControl.</summary>
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<string, object> dicParamater) { }
    }
}

namespace Labs.Filtering
{
    /// <summary>Stand-in for the host's filtering grid: a plain DataGrid, without filtering.</summary>
    public class FilteringDataGrid : DataGrid { }
}

namespace ReflectionStudio.Core.Events
{
    /// <summary>Stand-in for the host's tracer: errors go to standard error, spoken text to standard output.</summary>
    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine(ex);
        }

        public static void Speak(string text)
        {
            Console.WriteLine(text);
        }
    }
}

namespace ReflectionStudio.Core.Interfaces
{
    // AB50 imports this namespace and uses nothing from it; a namespace needs a type to exist.
    internal static class NamespaceMarker { }
}
