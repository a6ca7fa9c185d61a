namespace Torrivik.Game
{
	/// <summary>
	/// 4 directions : representing vertices direction of rectangular grid
	/// </summary>
	public enum Direction4 : int
	{
		/// <summary>
		/// NONE is -1 so real directions stay 0 to 3, counterclockwise from UP.
		/// </summary>
		NONE = -1,
		UP = 0,
		LEFT = 1,
		DOWN = 2, 
		RIGHT = 3
	}
}
