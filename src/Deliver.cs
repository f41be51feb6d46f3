/*
 * Holds the isDemo compile-time switch, which is set here to false.
 */
namespace Belverex
{
	class Deliver
	{
		public const bool isDemo = false;
	}
}
