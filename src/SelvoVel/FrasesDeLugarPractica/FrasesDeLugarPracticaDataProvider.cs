/*
 * Turns dataset JSON held by an injected dynamic data provider into a typed dataset record, with
 * one object-data entry per question info. Each entry is filled from its question items, which are
 * picked out by their "Description" value. JSON can be handed to the provider at construction, and
 * GetDatasetData then reads one dataset by number from it. A static helper returns fixed screen
 * points for a few dataset numbers and the origin for the rest.
 */
namespace SelvoVel.FrasesDeLugarPractica
{
    using SelvoVel.WordAlert;
    using QuaviTix;
    using QuaviTix.DynamicDataPOCOs;
    using ValneRex.Framework;
    using System;
    using System.Collections.Generic;

    public class FrasesDeLugarPracticaDataProvider
    {
        #region Fields

        /// <summary>
        /// Serves as both the source of per-dataset JSON and the converter that turns nested JSON
        /// values into arrays of dictionaries; every call to GetDatasetData goes through this one
        /// instance.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        #endregion

        #region Constructors and Destructors

        public FrasesDeLugarPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            this._dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chaining to the other constructor sets the field before LoadJson is called on it, so the
        /// JSON is loaded into the provider that later lookups read from.
        /// </summary>
        public FrasesDeLugarPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            this._dynamicDataProvider.LoadJson(json);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// DatasetNum is taken from the dataset's own "Dataset" value rather than copied from the
        /// argument, so the two can differ if the JSON says otherwise.
        /// </summary>
        public FrasesDeLugarPracticaDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = this._dynamicDataProvider.GetDatasetJson(dataset);

            // Convert.ToInt32 accepts a number or a numeric string here; a null value gives 0, and
            // text that is not numeric throws.
            int datasetNum = Convert.ToInt32(datasetJson["Dataset"]);
            var datasetData = new FrasesDeLugarPracticaDatasetData
                                  {
                                      DatasetNum = datasetNum,
                                      ObjectDataList = new List<FrasesDeLugarPracticaObjectData>(),
                                  };
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            // When the provider returns null for QuestionInfos, the result still carries an empty
            // list rather than a null one.
            if (questionInfos != null)
            {
                foreach (var questionInfo in questionInfos)
                {
                    var objectData = new FrasesDeLugarPracticaObjectData();
                    var items = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    // A question info whose item list comes back null is skipped and not added, so
                    // ObjectDataList can hold fewer entries than there are question infos.
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            var description = item["Description"];
                            // Descriptions must match exactly, including case and spacing;
                            // unmatched ones are ignored, and a later item with the same
                            // description overwrites an earlier one.
                            switch (description.ToString())
                            {
                                case "Skill Name":
                                    // The "as string" cast yields null when Text holds anything
                                    // other than a string, leaving the property null.
                                    objectData.SkillName = item["Text"] as string;
                                    break;
                                case "Target Item":
                                    var targetItem = item["Text"] as string;
                                    // For example, a Text of "mesa" becomes "fdl2_icon_mesa"; a
                                    // null Text leaves just "fdl2_icon_", because concatenating
                                    // null adds nothing.
                                    targetItem = "fdl2_icon_" + targetItem;
                                    objectData.TargetItem = targetItem;
                                    break;
                                case "Target Hotspot Graphic":
                                    objectData.TargetHotspotGraphic = item["Text"] as string;
                                    break;
                                case "Target X":
                                    // Coordinates and z-indexes go through Convert.ToInt32, so a
                                    // missing (null) Text becomes 0, while text that is not
                                    // numeric throws and aborts the whole dataset.
                                    objectData.TargetLocationX = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Target Y":
                                    objectData.TargetLocationY = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Target Audio":
                                    objectData.TargetHotspotAudio = item["Text"] as string;
                                    break;
                                case "Target Z":
                                    objectData.TargetHotspotGraphicZIndex = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Background Object Data":
                                    var backgroundObjectData = item["Text"] as string;
                                    // Null, empty or non-string text leaves BackgroundObjects as
                                    // it was instead of replacing it with an empty list.
                                    if (backgroundObjectData != null && backgroundObjectData != "")
                                    {
                                        var objectList = new List<BackgroundObject>();
                                        backgroundObjectData = backgroundObjectData.RemoveSpaces();
                                        // The expected format is comma-separated "name/zindex"
                                        // pairs; for example "arbol/2,casa/5" splits into
                                        // "arbol/2" and "casa/5", giving the objects (arbol, 2)
                                        // and (casa, 5) in that order.
                                        string[] split = backgroundObjectData.Split(',');
                                        foreach (string sgmt in split)
                                        {
                                            // Spit into name and zindex
                                            string[] splitSgmt = sgmt.Split('/');
                                            // A segment without a '/' makes splitSgmt[1] fall out
                                            // of range and throws, and so does the empty segment
                                            // left by a trailing comma; any text after a second
                                            // '/' is ignored.
                                            var tempObject = new BackgroundObject { Name = splitSgmt[0], Zindex = Convert.ToInt32(splitSgmt[1]) };
                                            objectList.Add(tempObject);
                                        }
                                        objectData.BackgroundObjects = objectList;
                                    }
                                    break;

                                // The three distractor slots each follow the same pattern of
                                // graphic, audio and X, Y and Z, numbered 1 to 3, and any slot
                                // whose items are absent keeps its default values.
                                case "Distractor1 Graphic":
                                    objectData.DistractorGraphic1 = item["Text"] as string;
                                    break;
                                case "Distractor1 Audio":
                                    objectData.DistractorAudio1 = item["Text"] as string;
                                    break;
                                case "Distractor1 X":
                                    objectData.DistractorLocationX1 = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Distractor1 Y":
                                    objectData.DistractorLocationY1 = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Distractor1 Z":
                                    objectData.DistractorGraphicZIndex1 = Convert.ToInt32(item["Text"]);
                                    break;

                                case "Distractor2 Graphic":
                                    objectData.DistractorGraphic2 = item["Text"] as string;
                                    break;
                                case "Distractor2 Audio":
                                    objectData.DistractorAudio2 = item["Text"] as string;
                                    break;
                                case "Distractor2 X":
                                    objectData.DistractorLocationX2 = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Distractor2 Y":
                                    objectData.DistractorLocationY2 = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Distractor2 Z":
                                    objectData.DistractorGraphicZIndex2 = Convert.ToInt32(item["Text"]);
                                    break;

                                case "Distractor3 Graphic":
                                    objectData.DistractorGraphic3 = item["Text"] as string;
                                    break;
                                case "Distractor3 Audio":
                                    objectData.DistractorAudio3 = item["Text"] as string;
                                    break;
                                case "Distractor3 X":
                                    objectData.DistractorLocationX3 = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Distractor3 Y":
                                    objectData.DistractorLocationY3 = Convert.ToInt32(item["Text"]);
                                    break;
                                case "Distractor3 Z":
                                    objectData.DistractorGraphicZIndex3 = Convert.ToInt32(item["Text"]);
                                    break;

                            }
                        }

                        // The entry is added only after all of its items have been read, so it
                        // carries every value its question info supplied.
                        datasetData.ObjectDataList.Add(objectData);
                    }
                }
            }

            return datasetData;
        }

        /// <summary>
        /// Gives hard-coded coordinates for datasets 5 through 8 and Point.Origin for any other
        /// number; it reads no JSON and needs no instance, so the values can only change in code.
        /// </summary>
        public static Point SpecialCaseGraphicLocations(int dataset)
        {
            var location = Point.Origin;
            switch (dataset)
            {
                case 5:
                    location = new Point(280, 388);
                    break;
                case 6:
                    location = new Point(675, 404);
                    break;
                case 7:
                    location = new Point(638, 414);
                    break;
                case 8:
                    location = new Point(130, 427);
                    break;

            }

            return location;
        }

        #endregion
    }
}
