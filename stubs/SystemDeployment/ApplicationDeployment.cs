// Stand-in for System.Deployment.Application.ApplicationDeployment: this program is never network-deployed.
using System.Reflection;

namespace System.Deployment.Application
{
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        /// <summary>Always false: the program runs from its own folder, not from a network deployment.</summary>
        public static bool IsNetworkDeployed => false;

        /// <summary>Only a network-deployed program has a deployment.</summary>
        public static ApplicationDeployment CurrentDeployment =>
            throw new InvalidOperationException("The application is not network-deployed.");

        public Version CurrentVersion => Assembly.GetEntryAssembly()?.GetName().Version;
    }
}
