/*
 * Single-method contract returning the size of one cell as a floating-point SizeF.
 */
namespace AlsaVia.TerminalEmulation
{
	interface ICellMetrics
	{
		System.Drawing.SizeF MeasureCell();
	}
}
