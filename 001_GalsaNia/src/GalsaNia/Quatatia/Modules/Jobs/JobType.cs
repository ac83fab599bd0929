/*
 * Defines a closed set of job kinds. Each kind is created once in the static constructor and
 * stored in a lookup by its id. Equality is therefore by reference, and an explicit cast from a
 * string returns the same shared instance.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Jobs
{
	public class JobType
	{
		private string _id;
		private static Dictionary<string, JobType> _types;

		private JobType(string id)
		{
			_id = id;
		}

		public static string GetAnimation(JobType jobType) 
		{
			// Reference comparison works here because the private constructor is called only
			// through Add inside the static constructor.
			if(jobType == Gardening || jobType == Plants) {
				return "water";
			}
			else if(jobType == AnimalKeeping || jobType == Enclosures || jobType == Food) {
				return "feed";
			}
			else {
				return "idle";
			}
		}

		private static JobType Add(string type) 
		{
			var t = new JobType(type);
			_types.Add(type, t);
			return t;
		}

		public static JobType Gardening { get; private set; }
		public static JobType Plants { get; private set; }
		public static JobType AnimalKeeping { get; private set; }
		public static JobType Enclosures { get; private set; }
		public static JobType Food { get; private set; }

		static JobType()
		{
			_types = new Dictionary<string, JobType>();
			Gardening = Add("water_deco");
			Plants = Add("water_plant");
			AnimalKeeping = Add("care");
			Enclosures = Add("enclosures");
			Food = Add("food");
		}

		public static explicit operator JobType(string s)
		{
			// An unknown id throws rather than returning null. For example, "care" maps to
			// AnimalKeeping, while "mow" throws.
			if(!_types.ContainsKey(s))
				throw new InvalidCastException("Cannot cast " + s + " to JobType!");
			return _types[s];
		}

		public override string ToString()
		{
			return _id;
		}
	}
}
