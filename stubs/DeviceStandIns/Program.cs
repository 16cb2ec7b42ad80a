// Device stand-ins program: starts the simulated instruments on pseudo-terminals (filled in by the device stand-ins work).
namespace DeviceStandIns
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
        }
    }
}
