using NetSparkleUpdater;
using NetSparkleUpdater.Interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// The app's updater (MainWindow.InitMSIUpdate): the appcast updater as it is.
    /// </summary>
    public class CustomSparkleUpdater : SparkleUpdater
    {
        public CustomSparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
            : base(appcastUrl, signatureVerifier)
        {
        }
    }
}
