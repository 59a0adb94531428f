/*
 * Pairs a Revit family type with a power and a length value, and prints all three as
 * semicolon-separated key=value text.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
namespace RalnoDor.Revit.Extentions.Calculate.Heating
{
	public class RadiatorSymbolInfo
	{
		public RadiatorSymbolInfo(FamilySymbol symbol, double Power, double Length)
		{
			this.symbol = symbol;
			this.Power = Power;
			this.Length = Length;
		}

		public override string ToString()
		{
			// The numbers are formatted with the current culture, so the decimal separator can
			// vary between machines.
			return "symbolId=" + symbol.Id.ToString() + ";Power=" + Power.ToString() + ";Length=" + Length.ToString();
		}

		public FamilySymbol symbol;

		public double Power;

		public double Length;
	}
}
