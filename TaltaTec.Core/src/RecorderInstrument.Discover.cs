namespace TaltaTec
{
    using System;

    using JetBrains.Annotations;

    public abstract partial class RecorderInstrument
    {
        /// <summary>
        /// Asks the recorder on a directly attached port (the IR adapter) for its configuration
        /// over SLAP and returns the Varcorder or Amcorder it describes; null if none answers.
        /// </summary>
        [CanBeNull]
        public static RecorderInstrument DiscoverInstrument([NotNull] SerialPortDevice serialPortDevice)
        {
            if (serialPortDevice == null)
            {
                throw new ArgumentNullException("serialPortDevice");
            }

            var configuration = SlapRecorderInstrument.DownloadConfiguration(serialPortDevice);

            var varcorderConfiguration = configuration as VarcorderInstrument.VarcorderConfiguration;
            if (varcorderConfiguration != null)
            {
                return new VarcorderInstrument(serialPortDevice, varcorderConfiguration);
            }

            var amcorderConfiguration = configuration as AmcorderInstrument.AmcorderConfiguration;
            if (amcorderConfiguration != null)
            {
                return new AmcorderInstrument(serialPortDevice, amcorderConfiguration);
            }

            TaltaTecTrace.TraceInformation("DiscoverInstrument: no recorder found on {0}", serialPortDevice);
            return null;
        }
    }
}
