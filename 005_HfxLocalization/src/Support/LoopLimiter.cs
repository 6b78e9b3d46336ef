/*
 * Struct created with a loop limit; its constructor keeps no state.
 */
namespace HfxLocalization.Support
{
	public struct LoopLimiter
	{
		public LoopLimiter(uint limit)
		{
		}
	}
}
