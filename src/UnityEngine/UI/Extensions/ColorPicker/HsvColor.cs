/*
 * Value type holding hue in degrees plus saturation and value as doubles, with float accessors
 * that map hue to 0–1 by dividing by 360.
 */
namespace UnityEngine.UI.Extensions.ColorPicker
{
	public struct HsvColor
	{
		public double H;

		public double S;

		public double V;

		public float NormalizedH
		{
			get
			{
				return (float)H / 360f;
			}
			set
			{
				H = value * 360.0;
			}
		}

		public float NormalizedS
		{
			get
			{
				return (float)S;
			}
			set
			{
				S = value;
			}
		}

		public float NormalizedV
		{
			get
			{
				return (float)V;
			}
			set
			{
				V = value;
			}
		}

		public HsvColor(double h, double s, double v)
		{
			H = h;
			S = s;
			V = v;
		}

		public override string ToString()
		{
			// Formats each component to two decimals, for example {120.00,0.50,1.00}.
			return "{" + H.ToString("f2") + "," + S.ToString("f2") + "," + V.ToString("f2") + "}";
		}
	}
}
