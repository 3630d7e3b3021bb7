// Stand-in for the terminal program's API (Resto.Front.Api), which no registry serves: the members
// the plug-in calls, and a host's log and operations. The host sets PluginContext.Log and
// Operations; the licence check stays the terminal's and is not rebuilt here.
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable { }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        Restaurant GetHostRestaurant();
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
    }

    public sealed class Terminal
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    public sealed class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
    }

    /// <summary>The terminal log: each entry as one line on standard output.</summary>
    public sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("Info " + message);
        public void Warn(string message) => Console.WriteLine("Warn " + message);
        public void Error(string message) => Console.WriteLine("Error " + message);
        public void Error(string message, Exception exception) =>
            Console.WriteLine("Error " + message + " " + exception.GetType().FullName + ": " + exception.Message);
    }

    /// <summary>Hands back the terminal and restaurant the host was started with.</summary>
    public sealed class HostOperations : IOperationService
    {
        private readonly Terminal terminal;
        private readonly Restaurant restaurant;

        public HostOperations(string terminalName, string restaurantName, string departmentCode)
        {
            terminal = new Terminal { Name = terminalName };
            restaurant = new Restaurant { Name = restaurantName, DepartmentCode = departmentCode };
        }

        public Terminal GetHostTerminal() => terminal;
        public Restaurant GetHostRestaurant() => restaurant;
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { }
    }
}
