/*
 * Reads per-dataset layout data from a dynamic data provider. Each entry is keyed by its dataset
 * number as a string, so dataset 3 is read under the key "3". The JSON constructor first loads the
 * given JSON into the provider, so later lookups read from it. PutItThereDatasetData is the shape
 * each entry is read into: lists of points for icons, pieces, targets, slots and highlights, along
 * with integer index lists and preposition strings.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.PutItThere
{
  public class PutItThereDataProvider
  {
    private readonly IDynamicDataProvider _dynamicDataProvider;

    public PutItThereDataProvider(IDynamicDataProvider dynamicDataProvider)
    {
      _dynamicDataProvider = dynamicDataProvider;
    }

    public PutItThereDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
    {
      _dynamicDataProvider.LoadJson(json);
    }

    public PutItThereDatasetData GetDatasetData(int dsNum)
    {
      return _dynamicDataProvider.Get<PutItThereDatasetData>(dsNum.ToString());
    }
  }

  public class PutItThereDatasetData
  {
    public List<Point> ArtifactIconLocations;
    public List<Point> ArtifactLocations;
    public List<Point> ArtifactHighlightLocations;
    public List<Point> TargetHighlightLocations;
    public List<Point> CorrectLocations;
    public List<Point> CorrectHighlightLocations;
    public List<Point> StaticPieceLocations;
    public List<List<Point>> SlotLocations;
    public List<List<Point>> SlotRolloverLocations;
    public List<int> StaticPieceTargetIndex;
    public List<string> TargetPrepositions;
    public List<List<int>> PlaceSlotBehindStaticPiece;
    public List<int> PlaceCorrectBehindStaticPiece;
  }
}
