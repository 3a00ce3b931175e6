/*
 * Result codes in which Cancel is negative and separate from Error.
 */
namespace Bentley.MicroStation.Templates.Support
{
	public enum ReturnStatus
	{
		Success		= 0,
		Error		= 1,
		Cancel		= -1,
	}

}
