/*
 * Supplies per-dataset content for the word recognition activity. Target word lists come from an
 * injected dynamic data provider, which can be given a JSON string to load at construction.
 * Animation flags come from a fixed table keyed by dataset number. Numbers 1 to 50 give five or
 * six flags, depending on parity, and 51 to 60 give ten flags each.
 */
namespace SelvoVel.RecognizeEverydayWords {
    using ValneRex.Framework;

    public class RecognizeEverydayWordsDataProvider {

        /// <summary>
        /// Both constructors set this field. The JSON constructor chains to the other one first, so
        /// the field is assigned before LoadJson runs on it.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public RecognizeEverydayWordsDataProvider(IDynamicDataProvider dynamicDataProvider) {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public RecognizeEverydayWordsDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider) {
            // JSON is loaded only here, once. Later GetDatasetData calls read whatever this call
            // loaded into the provider.
            _dynamicDataProvider.LoadJson(json);
        }

        public string[] GetDatasetData(int dataset) {
            // Takes the dataset's JSON and converts its "TargetWords" entry into a string array.
            // Nothing here checks for a missing dataset or key.
            var data = _dynamicDataProvider.GetDatasetJson(dataset);
            return _dynamicDataProvider.ToStringArray(data["TargetWords"]);
        }

        public bool[] GetIsAnimationData(int dataset) {
            // Stays null for any dataset outside 1 to 60, including 0 and negative numbers, so
            // callers get null rather than an exception.
            bool[] result = null;
            // Odd datasets from 1 to 49 get five flags, all false because C# arrays default to
            // false. Even datasets from 2 to 50 get six flags with only the last two true; dataset
            // 4, for example, yields {false, false, false, false, true, true}.
            switch (dataset) {
                case 1:
                    result = new bool[5];
                    break;
                case 2:
                    result = new bool[6]{ false, false, false, false, true, true } ;
                    break;
                case 3:
                    result = new bool[5];
                    break;
                case 4:
                    result = new bool[6] {false, false, false, false, true, true};
                    break;
                case 5:
                    result = new bool[5];
                    break;
                case 6:
                    result = new bool[6]{ false, false, false, false, true, true } ;
                    break;
                case 7:
                    result = new bool[5];
                    break;
                case 8:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 9:
                    result = new bool[5];
                    break;
                case 10:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 11:
                    result = new bool[5];
                    break;
                case 12:
                    result = new bool[6] {false, false, false, false, true, true};
                    break;
                case 13:
                    result = new bool[5];
                    break;
                case 14:
                    result = new bool[6]{ false, false, false, false, true, true } ;
                    break;
                case 15:
                    result = new bool[5];
                    break;
                case 16:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 17:
                    result = new bool[5];
                    break;
                case 18:
                    result = new bool[6]{false, false, false, false, true, true} ;
                    break;
                case 19:
                    result = new bool[5];
                    break;
                case 20:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 21:
                    result = new bool[5];
                    break;
                case 22:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 23:
                    result = new bool[5];
                    break;
                case 24:
                    result = new bool[6]{ false, false, false, false, true, true } ;
                    break;
                case 25:
                    result = new bool[5];
                    break;
                case 26:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 27:
                    result = new bool[5];
                    break;
                case 28:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 29:
                    result = new bool[5];
                    break;
                case 30:
                    result = new bool[6]{false, false, false, false, true, true} ;
                    break;
                case 31:
                    result = new bool[5];
                    break;
                case 32:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 33:
                    result = new bool[5];
                    break;
                case 34:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 35:
                    result = new bool[5];
                    break;
                case 36:
                    result = new bool[6]{ false, false, false, false, true, true } ;
                    break;
                case 37:
                    result = new bool[5];
                    break;
                case 38:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 39:
                    result = new bool[5];
                    break;
                case 40:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 41:
                    result = new bool[5];
                    break;
                case 42:
                    result = new bool[6]{ false, false, false, false, true, true } ;
                    break;
                case 43:
                    result = new bool[5];
                    break;
                case 44:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 45:
                    result = new bool[5];
                    break;
                case 46:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 47:
                    result = new bool[5];
                    break;
                case 48:
                    result = new bool[6]{ false, false, false, false, true, true } ;
                    break;
                case 49:
                    result = new bool[5];
                    break;
                case 50:
                    result = new bool[6] { false, false, false, false, true, true };
                    break;
                case 51:
                    // Each dataset from 51 to 60 has ten flags, and any true entries are the
                    // trailing ones. Datasets 51 and 59 mark the last two; 52, 54, 55, 57 and 60
                    // mark the last three; 58 marks only the last; 53 and 56 mark none.
                    result = new bool[10] { false, false, false, false, false, false, false, false, true, true };
                    break;
                case 52:
                    result = new bool[10] { false, false, false, false, false, false, false, true, true, true };
                    break;
                case 53:
                    result = new bool[10] { false, false, false, false, false, false, false, false, false, false };
                    break;
                case 54:
                    result = new bool[10] { false, false, false, false, false, false, false, true, true, true };
                    break;
                case 55:
                    result = new bool[10] { false, false, false, false, false, false, false, true, true, true };
                    break;
                case 56:
                    result = new bool[10] { false, false, false, false, false, false, false, false, false, false };
                    break;
                case 57:
                    result = new bool[10] { false, false, false, false, false, false, false, true, true, true };
                    break;
                case 58:
                    result = new bool[10] { false, false, false, false, false, false, false, false, false, true };
                    break;
                case 59:
                    result = new bool[10] { false, false, false, false, false, false, false, false, true, true };
                    break;
                case 60:
                    result = new bool[10] { false, false, false, false, false, false, false, true, true, true };
                    break;
            }
            // A new array is built on every call, so a caller can change its copy without
            // affecting later lookups.
            return result;
        }
    }
}
