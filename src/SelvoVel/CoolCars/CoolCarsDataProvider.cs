/*
 * Builds a CoolCarsDataset for one dataset number from JSON held by an IDynamicDataProvider,
 * turning each entry of the dataset's "Questions" array into a CoolCarsQuestion. The string
 * constructor loads that JSON into the provider before any lookup; the other expects the provider
 * to hold its data already.
 */
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.CoolCars
{
	public class CoolCarsDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public CoolCarsDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		public CoolCarsDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		public CoolCarsDataset GetDatasetData(int datasetNumber)
		{
			var datasetDictionary = _dynamicDataProvider.GetDatasetJson(datasetNumber);

			// Values that are not strings become null through the as casts instead of throwing.
			var questions = _dynamicDataProvider.ToArrayOfDictionaries(datasetDictionary["Questions"])
				.Select(question => new CoolCarsQuestion
				{
					TargetWord = question["TargetWord"] as string,
					Distractor1 = question["Distractor1"] as string,
					Distractor2 = question["Distractor2"] as string,
					MediaType = question["MediaType"] as string
				})
				.ToList();

			var dataSet = new CoolCarsDataset
			{
				DatasetNumber = datasetNumber,
				Questions = questions
			};
			
			return dataSet;
		}
	}
}
