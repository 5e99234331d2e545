/*
 * Serializable settings holding a tolerance and a minimum reduced-polygon count.
 */
using System;

namespace KMLReduce.Types
{
	[Serializable]
	public class Option
	{
		public Option()
		{
			// Defaults apply to every new instance: tolerance 10.0 and minimum count 10.
			Tolerance = 10.0;
			MinimumReducedPolygons = 10;
		}

		public double Tolerance{ get; set; }
		public int MinimumReducedPolygons { get; set; }
	}
}
