/*
 * Lists the alignment and ad size choices and turns a size member into its width-by-height text.
 */
using System;

namespace PelroLia.MetroAdDuplex
{
	public enum AdDuplexVerticalAlignment
	{
		Center,
		Top,
		Bottom,
		Stretch
	}

	public enum AdDuplexHorizontalAlignment
	{
		Center,
		Left,
		Right,
		Stretch
	}

	public enum AdDuplexSize
	{
		Size_160x600,
		Size_250x125,
		Size_250x250,
		Size_292x60,
		Size_300x250,
		Size_500x130,
		Size_728x90,
	}

	public static class AdDuplexSizeExtensions
	{
		public static String ToSizeString(this AdDuplexSize size)
		{
			// Removing the prefix from the member name gives the text, so Size_728x90 becomes
			// "728x90"; new members must keep the Size_ prefix.
			return size.ToString().Replace("Size_", "");
		}
	}

	class Enums
	{
	}
}
