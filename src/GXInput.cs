using System;
using System.Runtime.InteropServices;

namespace PoRoBa
{
	/// <summary>
	/// Polls the device's hardware keys (d-pad, action key and the four application keys) and
	/// reports keys that went down since the previous poll.
	/// </summary>
	public static class GXInput
	{
		private const int VK_RETURN = 0x0D;
		private const int VK_LEFT = 0x25;
		private const int VK_UP = 0x26;
		private const int VK_RIGHT = 0x27;
		private const int VK_DOWN = 0x28;
		private const int VK_APP1 = 0xC1;
		private const int VK_APP2 = 0xC2;
		private const int VK_APP3 = 0xC3;
		private const int VK_APP4 = 0xC4;

		private static readonly int[] keys = new int[]
		{
			VK_UP, VK_DOWN, VK_LEFT, VK_RIGHT, VK_RETURN, VK_APP1, VK_APP2, VK_APP3, VK_APP4
		};

		private static bool[] down = new bool[keys.Length];
		private static bool justPressed = false;

		[DllImport("coredll.dll")]
		private static extern short GetAsyncKeyState(int vKey);

		/// <summary>
		/// Takes the keys held at start as already down, so they do not count as presses.
		/// </summary>
		public static void init()
		{
			lock (keys)
			{
				for (int i = 0; i < keys.Length; i++)
				{
					down[i] = isDown(keys[i]);
				}
				justPressed = false;
			}
		}

		/// <summary>
		/// Polls every key once; called from the Animator thread on each pass.
		/// </summary>
		public static void Update()
		{
			lock (keys)
			{
				justPressed = false;
				for (int i = 0; i < keys.Length; i++)
				{
					bool now = isDown(keys[i]);
					if (now && !down[i])
					{
						justPressed = true;
					}
					down[i] = now;
				}
			}
		}

		/// <summary>
		/// True when a key went down between the previous Update and the last one.
		/// </summary>
		public static bool AnyKeyJustPressed()
		{
			return justPressed;
		}

		private static bool isDown(int vKey)
		{
			return (GetAsyncKeyState(vKey) & 0x8000) != 0;
		}
	}
}
