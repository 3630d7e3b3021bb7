/*
 * Writes to the Serilog log the terminal and restaurant that the host's operations report;
 * Resto.Front.Api.PluginContext.Operations must be set beforehand.
 */
using Serilog;

namespace SailPlayPlugin
{
    public static class PluginContext
    {
        /// <summary>
        /// Reports which terminal, restaurant and department the plug-in serves.
        /// </summary>
        public static void Initialize()
        {
            var terminal = Resto.Front.Api.PluginContext.Operations.GetHostTerminal();
            var restaurant = Resto.Front.Api.PluginContext.Operations.GetHostRestaurant();

            // The :l specifier renders the string values without quotes.
            Log.Information(
                "Serving terminal {TerminalName:l} ({TerminalId}) of restaurant {RestaurantName:l}, department {DepartmentCode:l}",
                terminal.Name, terminal.Id, restaurant.Name, restaurant.DepartmentCode);
        }
    }
}
