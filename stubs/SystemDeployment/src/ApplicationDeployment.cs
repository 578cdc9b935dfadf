// A stand-in for System.Deployment.Application.ApplicationDeployment (ClickOnce): a program run from a folder,
// as every program here is, is not network deployed and has no current deployment.
using System;

namespace System.Deployment.Application
{
    public class ApplicationDeployment
    {
        private ApplicationDeployment(Version currentVersion)
        {
            CurrentVersion = currentVersion;
        }

        public static bool IsNetworkDeployed => false;

        public static ApplicationDeployment CurrentDeployment => throw new InvalidDeploymentException("Application is not installed.");

        public Version CurrentVersion { get; }
    }

    public class InvalidDeploymentException : SystemException
    {
        public InvalidDeploymentException(string message) : base(message) { }
    }
}
