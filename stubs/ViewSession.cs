// Stand-in for an outside UI-session library that hosts a plug-in's windows; not served. It opens
// and shuts nothing here.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize() { }
        public static void Shutdown() { }
    }
}
