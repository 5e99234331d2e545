/*
 * Holds latitude, longitude and altitude as doubles behind plain get/set properties, with no range
 * checks or validation.
 */
namespace KMLReduce.Types
{
	public class MapPoint
	{
		/// <summary>
		/// Leaves all three coordinates at zero.
		/// </summary>
		public MapPoint() { }
		public MapPoint(double lat, double lon, double altitude)
		{
			Latitude = lat;
			Longitude = lon;
			Altitude = altitude;
		}

		double _lat;
		public double Latitude
		{
			get { return _lat; }
			set { _lat = value; }
		}

		double _lon;
		public double Longitude
		{
			get { return _lon; }
			set { _lon = value; }
		}

		double _altitude;
		public double Altitude
		{
			get { return _altitude; }
			set { _altitude = value; }
		}
	}
}
