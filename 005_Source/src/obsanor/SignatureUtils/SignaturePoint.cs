/*
 * A single sampled pen point: x and y position, pressure p and a uint time value t, with a
 * readable ToString.
 */
namespace obsanor.SignatureUtils
{
	public struct SignaturePoint
	{
		public double x;

		public double y;

		public double p;

		public uint t;

		public SignaturePoint(double x, double y, double p, uint t)
		{
			this.x = x;
			this.y = y;
			this.p = p;
			this.t = t;
		}

		public override string ToString()
		{
			return $"x = {x}; y = {y}; p = {p}; t = {t}";
		}
	}
}
