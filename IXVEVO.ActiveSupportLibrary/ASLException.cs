namespace IXVEVO.ActiveSupportLibrary
{
	/// <summary>
	/// No access modifier, so this class is visible only inside this assembly.
	/// </summary>
	class ASLException
	{
		public ASLException()
		{
		}
	}
}
