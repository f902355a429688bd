/*
 * Serializable integer range and current value, all set by its constructor.
 */
using UnityEngine;

[System.Serializable]
public class SliderValue
{
	public int Min;
	public int Max;

	public int Current;

	public SliderValue(int pMin, int pMax, int pCurrent)
	{
		Min = pMin;
		Max = pMax;
		Current = pCurrent;
	}
}
