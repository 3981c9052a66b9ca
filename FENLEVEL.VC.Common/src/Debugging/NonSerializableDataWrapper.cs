/*
 * Carries a ready-made text for an object that cannot be written out member by member; the debug
 * log writes StringValue as it is.
 */
namespace FENLEVEL.VC.Common.Debugging
{
	public class NonSerializableDataWrapper
	{
		public NonSerializableDataWrapper(string stringValue)
		{
			StringValue = stringValue;
		}

		public string StringValue { get; }
	}
}
