/*
 * Turns practice data for a story-map activity into a MapaDelCuentoPracticaDatasetData holding six
 * option lists: character, setting, problem, plot, solution and central message. GetDatasetData
 * reads one dataset from the injected dynamic data provider and walks each question's items in
 * order, grouping their texts into options. GetScratchDatasetData builds the same shape from fixed
 * values chosen only by the dataset number. The JSON constructor loads data into the shared
 * provider, so GetDatasetData sees whatever that provider holds at the time it is called. Apart
 * from the provider, no state is kept between calls.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.MapaDelCuentoPractica
{
    public class MapaDelCuentoPracticaDataProvider
    {
        /// <summary>
        /// Shared source of the raw dataset dictionaries. GetDatasetData reads from it on every
        /// call, so anything loaded into it later changes what that method returns.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public MapaDelCuentoPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first so the field is set before LoadJson runs on it.
        /// The JSON goes into the provider that was passed in, which the caller may also hold.
        /// </summary>
        public MapaDelCuentoPracticaDataProvider(String json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Builds one dataset's options from the provider. All six lists start empty, so a category
        /// with no matching question, or a dataset with no QuestionInfos, comes back as an empty
        /// list rather than null.
        /// </summary>
        public MapaDelCuentoPracticaDatasetData GetDatasetData(int dataset)
        {
            var rawDataset = _dynamicDataProvider.GetDatasetJson(dataset);
            // DatasetNum comes from the dataset's own "Dataset" field, not from the dataset
            // argument. Convert.ToInt32 returns 0 for a null value and throws FormatException for
            // a string that is not a number.
            var datasetNum = Convert.ToInt32(rawDataset["Dataset"]);
            var currentData = new MapaDelCuentoPracticaDatasetData()
            {
                DatasetNum = datasetNum,
                PersonajeOptions = new List<MapaDelCuentoPracticaOptionData>(),
                EscenarioOptions = new List<MapaDelCuentoPracticaOptionData>(),
                ProblemaOptions = new List<MapaDelCuentoPracticaOptionData>(),
                TramaOptions = new List<MapaDelCuentoPracticaOptionData>(),
                SolucionOptions = new List<MapaDelCuentoPracticaOptionData>(),
                MoralejaOptions = new List<MapaDelCuentoPracticaOptionData>()
            };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(rawDataset["QuestionInfos"]);

            // With no QuestionInfos, the method returns the empty lists set up above.
            if (questionInfos != null)
            {
                foreach (var question in questionInfos)
                {
                    // Each question gets its own list. That list ends up in one of the six
                    // categories, decided by the question's Box Type item.
                    var optionList = new List<MapaDelCuentoPracticaOptionData>();
                    // optionData gathers fields until a text item closes it. Each close adds the
                    // object to optionList and starts a fresh one, so any field set after the last
                    // close is dropped.
                    MapaDelCuentoPracticaOptionData optionData = new MapaDelCuentoPracticaOptionData();
                    var userTextList = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                    // Stays empty until a Box Type item is read. While it is empty, the category
                    // switch below matches nothing, so the list is not stored yet.
                    var questionType = "";

                    if (userTextList != null)
                    {
                        // Items are handled in order, and the category is stored again after every
                        // item. The same list object is assigned each time, so options added later
                        // still reach the category. Example: Box Type Character, Skill Name S,
                        // Target Text A, Distractor 1 Text B, Distractor 2 Text C is five items,
                        // so S stays on the object that Target Text closes. PersonajeOptions
                        // becomes {S, A}, {B}, {C}.
                        foreach (var item in userTextList)
                        {
                            //when we reach the end of a category add this to the parent list and create a new child
                            switch (item["Description"].ToString())
                            {
                                case "Box Type":
                                    questionType = item["Text"] as string;
                                    break;
                                case "Skill Name":
                                    optionData.SkillName = item["Text"] as string;
                                    // Count() counts the question's whole item list, not the items
                                    // left. With fewer than four items, the skill name becomes an
                                    // option of its own with no OptionText. Example: Box Type,
                                    // Skill Name, Target Text is three items and gives two
                                    // options, {SkillName} and {OptionText}. With four or more
                                    // items, the skill name stays on optionData and is shared with
                                    // the next text item.
                                    if (userTextList.Count() < 4)
                                    {
                                        optionList.Add(optionData);
                                        optionData = new MapaDelCuentoPracticaOptionData();
                                    }
                                    break;
                                // Target Text and the two distractor texts are handled alike: each
                                // sets the text, closes the current option and starts a new one.
                                // The list therefore keeps them in data order, and nothing here
                                // records which one is the target.
                                case "Target Text":
                                    optionData.OptionText = item["Text"] as string;
                                    optionList.Add(optionData);
                                    optionData = new MapaDelCuentoPracticaOptionData();
                                    break;
                                case "Distractor 1 Text":
                                    optionData.OptionText = item["Text"] as string;
                                    optionList.Add(optionData);
                                    optionData = new MapaDelCuentoPracticaOptionData();
                                    break;
                                case "Distractor 2 Text":
                                    optionData.OptionText = item["Text"] as string;
                                    optionList.Add(optionData);
                                    optionData = new MapaDelCuentoPracticaOptionData();
                                    break;
                            }

                            //switch is checking the Category Type -- Save to the correct Collection
                            switch (questionType)
                            {
                                // A Box Type not listed in these cases leaves its options out of
                                // the result. A later question with the same Box Type replaces the
                                // earlier question's list.
                                case "Character":
                                    currentData.PersonajeOptions = optionList;
                                    break;
                                case "Setting":
                                    currentData.EscenarioOptions = optionList;
                                    break;
                                case "Problem":
                                    currentData.ProblemaOptions = optionList;
                                    break;
                                case "Plot":
                                    currentData.TramaOptions = optionList;
                                    break;
                                case "Solution":
                                    currentData.SolucionOptions = optionList;
                                    break;
                                case "Central Message":
                                    currentData.MoralejaOptions = optionList;
                                    break;
                            }
                        }
                    }
                }
            }
            // Every list on the result is either one of the empty lists created above or a
            // question's optionList.
            return currentData;
        }

        /// <summary>
        /// Returns fixed practice data without touching the provider, and DatasetNum is the
        /// argument itself. Each category has three options except the plot, which always has nine
        /// blank ones. Example: dataset 2 gives three filled settings but three blank central
        /// messages.
        /// </summary>
        public MapaDelCuentoPracticaDatasetData GetScratchDatasetData(int dataset)
        {
            var personajes = new List<MapaDelCuentoPracticaOptionData>();
            var escenarios = new List<MapaDelCuentoPracticaOptionData>();
            var problemas = new List<MapaDelCuentoPracticaOptionData>();
            var tramas = new List<MapaDelCuentoPracticaOptionData>();
            var soluciones = new List<MapaDelCuentoPracticaOptionData>();
            var morales = new List<MapaDelCuentoPracticaOptionData>();

            // Dataset 1 fills every category with empty OptionText values, keeping the same counts
            // as the other datasets. Every other value, including 0 or negative numbers, takes the
            // else branch with fixed texts.
            if (dataset == 1)
            {
                {
                    //Personaje 
                    var p1 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "",
                    };

                    var p2 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "",
                    };

                    var p3 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "",
                    };

                    personajes.Add(p1);
                    personajes.Add(p2);
                    personajes.Add(p3);
                }
                {
                    //Escenario
                    var e1 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = ""
                    };

                    var e2 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = ""
                    };

                    var e3 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = ""
                    };

                    escenarios.Add(e1);
                    escenarios.Add(e2);
                    escenarios.Add(e3);
                }
                {
                    //Problema
                    var p1 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = ""
                    };

                    var p2 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = ""
                    };

                    var p3 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = ""
                    };

                    problemas.Add(p1);
                    problemas.Add(p2);
                    problemas.Add(p3);
                }
                {
                    //Trama
                    for (int i = 0; i < 9; i++)
                    {
                        // The plot gets nine blank options in both branches, so plot text is never
                        // supplied here.
                        var t = new MapaDelCuentoPracticaOptionData
                        {
                            OptionText = "",
                        };
                        tramas.Add(t);
                    }
                }
                {
                    {
                        //Solucion
                        var s1 = new MapaDelCuentoPracticaOptionData
                        {
                            OptionText = "",
                        };

                        var s2 = new MapaDelCuentoPracticaOptionData
                        {
                            OptionText = "",
                        };

                        var s3 = new MapaDelCuentoPracticaOptionData
                        {
                            OptionText = "",
                        };

                        soluciones.Add(s1);
                        soluciones.Add(s2);
                        soluciones.Add(s3);
                    }
                }
            }
            else
            {
                {
                    //Personaje 
                    var p1 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The Little Red Hen and her friends",
                    };

                    var p2 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The Ugly Duckling",
                    };

                    var p3 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "Chicken Little",
                    };

                    personajes.Add(p1);
                    personajes.Add(p2);
                    personajes.Add(p3);
                }
                {
                    //Escenario
                    var e1 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The Little Red Hen’s house"
                    };

                    var e2 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The beach"
                    };

                    var e3 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "A forest"
                    };

                    escenarios.Add(e1);
                    escenarios.Add(e2);
                    escenarios.Add(e3);
                }
                {
                    //Problema
                    var p1 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The Little Red Hen’s friends wouldn’t help her."
                    };

                    var p2 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The Little Red Hen wouldn’t play with her friends."
                    };

                    var p3 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The Little Red Hen was too tired to work."
                    };

                    problemas.Add(p1);
                    problemas.Add(p2);
                    problemas.Add(p3);
                }
                {
                    //Trama
                    for (int i = 0; i < 9; i++)
                    {
                        var t = new MapaDelCuentoPracticaOptionData
                        {
                            OptionText = "",
                        };
                        tramas.Add(t);
                    }
                }
                {
                    //Solucion
                    var s1 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The Little Red Hen didn’t share her bread, and her friends decided they would help next time."
                    };

                    var s2 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The Little Red Hen shared her bread, even though her friends didn’t help."
                    };

                    var s3 = new MapaDelCuentoPracticaOptionData
                    {
                        OptionText = "The friends helped the Little Red Hen bake the bread and eat it."
                    };

                    soluciones.Add(s1);
                    soluciones.Add(s2);
                    soluciones.Add(s3);
                }
            }

            // The central-message choice is separate from the branch above. Only dataset 3 gets
            // texts, while datasets 1, 2 and every other number get three blank options, so this
            // list is never empty.
            if (dataset == 3)
            {
                var m1 = new MapaDelCuentoPracticaOptionData
                {
                    OptionText = "You should work hard and help your friends."
                };

                var m2 = new MapaDelCuentoPracticaOptionData
                {
                    OptionText = "You should play with your friends."
                };

                var m3 = new MapaDelCuentoPracticaOptionData
                {
                    OptionText = "You should buy your own bread."
                };

                morales.Add(m1);
                morales.Add(m2);
                morales.Add(m3);
            }
            else
            {
                var m1 = new MapaDelCuentoPracticaOptionData
                {
                    OptionText = ""
                };

                var m2 = new MapaDelCuentoPracticaOptionData
                {
                    OptionText = ""
                };

                var m3 = new MapaDelCuentoPracticaOptionData
                {
                    OptionText = ""
                };

                morales.Add(m1);
                morales.Add(m2);
                morales.Add(m3);
            }

            // The lists are assigned by reference. Each call builds new list and option objects,
            // so callers may change them without affecting later calls.
            var currentData = new MapaDelCuentoPracticaDatasetData
            {
                DatasetNum = dataset,
                PersonajeOptions = personajes,
                EscenarioOptions = escenarios,
                ProblemaOptions = problemas,
                TramaOptions = tramas,
                SolucionOptions = soluciones,
                MoralejaOptions = morales
            };

            return currentData;
        }
    }
}
