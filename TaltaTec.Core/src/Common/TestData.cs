using RecorderReadings = TaltaTec.RecorderInstrument.RecorderReadings;

namespace TaltaTec.Common
{
	public static partial class TestData
	{
		//Member fields that will be filled with reading data for an AMcorder and VARcorder(Energy Recorder).
		#region Properties

		private static RecorderReadings amcorderReadings, varcorderReadings;
		/// <summary>
		/// RecorderReadings, filled from GenerateAmcorderReadings(), containing data
		/// </summary>
		public static RecorderReadings AmcorderTestReadings
		{
			get
			{
				// Built lazily on first read and then reused; this check is not locked, so two
				// threads reading at once may both run the generator.
				if (amcorderReadings == null)
				{
					// Must set amcorderReadings, or this getter returns null.
					GenerateAmcorderReadings();
				}
				return amcorderReadings;
			}
		}

		/// <summary>
		/// RecorderReadings, filled from GenerateVarcorderReadings(), containing data 
		/// </summary>
		public static RecorderReadings VarcorderTestReadings
		{
			get
			{
				if (varcorderReadings == null)
				{
					GenerateVarcorderReadings();
				}
				return varcorderReadings;
			}
		}
		#endregion
	}
}
