/*
 * Runs the Ruins activity's intro state under automation, feeding it a fixed menu from an embedded
 * JSON constant in place of live dynamic data. The constructor passes its dependencies to the
 * Ruins base, keeps the automation and camera services, takes the logger from the dependencies,
 * and registers the instance with the automation framework. Each time state 1 runs, IntroState1
 * first asks automation whether to end the activity. If not, it runs the inherited Intro_State,
 * and on interaction 0 it deserializes the constant and stores its top-level menu elements on the
 * base's previous-activity data. Failures are logged through two separate automation calls and are
 * never rethrown.
 */
using Lanvania.Automation;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.WireEntities.UnitBasedSequencer;
using System;

namespace SelvoVel.Test_Ruins
{
	/// <summary>
	/// Subclass of Ruins.Ruins that changes only where the intro gets its menu and how that state
	/// reports errors. Intro_State, LetsGo, StateManager, test_dynamicDataProvider and
	/// test_previousActivityData are all inherited from the base, so this class relies on that base
	/// behaviour and adds nothing to it. The class defines a single state method, IntroState1,
	/// tagged as state 1. Any other states the activity uses must come from the base.
	/// </summary>
	public class Test_Ruins : Ruins.Ruins
	{
		#region sample data
		/// <summary>
		/// Verbatim string, so each quote is written as a doubled quote and backslashes stay
		/// literal. The \r\n and \" inside uiMetadata therefore reach the JSON parser as escape
		/// sequences, and uiMetadata decodes to a JSON document held in a string. The root holds
		/// makeMenuSelection with a level id and eight top-level groups. Each group nests either
		/// leaves or submenus. A leaf has a firstActivity, with activity name, integer dataset and
		/// activitySpecificData, which is either empty or an XML-like fragment such as
		/// &lt;Mode&gt;ReadStory&lt;/Mode&gt;. A prerequisites entry lists the identifiers of
		/// sibling elements. When editing, keep each prerequisite identifier matching an existing
		/// identifier.
		/// </summary>
		private const string ValidSequenceAssignmentResponseMenu = @"{
			  ""makeMenuSelection"": {
				""level"": ""0186d01f-4d09-4564-bbb7-d5db9230cf48"",
				""menuElements"": [
				  {
					""identifier"": ""4b56a0b9-f82d-4adc-8095-53df54b3dcfd"",
					""description"": ""Context Clues"",
					""menuElements"": [
					  {
						""identifier"": ""81ad63b2-1a2e-4110-b512-de3964ddd138"",
						""description"": ""Generated Menu Element for UnderstandingContext"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""91109a26-9344-40c4-a653-faaf8e0418a4"",
						  ""activity"": ""UnderstandingContext"",
						  ""dataset"": 4,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""UnderstandingContext_Icon\"",\r\n  \""menuText\"": \""Clues from Restatements and Examples\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""c06a099e-8eeb-42bc-ae5d-d82cab3899bf"",
						""description"": ""Generated Menu Element for ContextClues"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""236763bc-0292-4b43-ac92-25a31a1ff4c0"",
						  ""activity"": ""ContextClues"",
						  ""dataset"": 13,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""81ad63b2-1a2e-4110-b512-de3964ddd138""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""ContextClues_Icon\"",\r\n  \""menuText\"": \""Practice Using Context Clues\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  }
					],
					""uiMetadata"": ""{\r\n  \""icon3d\"": \""MagnifyingGlass\"",\r\n  \""icon2d\"": \""MagnifyingGlass\"",\r\n  \""highlightColor\"": \""#FFFFFF\""\r\n}"",
					""captive"": false,
					""satisfied"": false
				  },
				  {
					""identifier"": ""d8439fe4-b24e-41ca-bb08-7fc766f343f5"",
					""description"": ""Understanding Info. Text"",
					""menuElements"": [
					  {
						""identifier"": ""b8ed17a7-9813-4a03-b172-effce9a1362f"",
						""description"": ""Generated Menu Element for submenu [b8ed17a7-9813-4a03-b172-effce9a1362f]"",
						""menuElements"": [
						  {
							""identifier"": ""f159c990-767e-49e8-b245-d7e6eea40968"",
							""description"": ""Generated Menu Element for TextTypes"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""506c4dce-5778-4cfd-82dc-4feda11f8099"",
							  ""activity"": ""TextTypes"",
							  ""dataset"": 1,
							  ""activitySpecificData"": """"
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""TextTypes_Icon\"",\r\n  \""menuText\"": \""Text Types (Literature and Informational Texts)\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""7b826500-ef21-474c-be84-b8aeda10f228"",
							""description"": ""Generated Menu Element for TextExplorer"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""246f08c2-cb82-4c5d-bf17-fa6e8217c0d9"",
							  ""activity"": ""TextExplorer"",
							  ""dataset"": 4,
							  ""activitySpecificData"": """"
							},
							""prerequisites"": [
							  ""f159c990-767e-49e8-b245-d7e6eea40968""
							],
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""TextExplorer_Icon\"",\r\n  \""menuText\"": \""Table of Contents, Title, Heading, Glossary, Caption, Sidebar, Index \""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""cca4b1d8-bb35-4f66-9f4e-579a4cad8cad"",
							""description"": ""Generated Menu Element for TextExpert"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""0305648e-d7d8-41b0-9df3-c303d2e94080"",
							  ""activity"": ""TextExpert"",
							  ""dataset"": 4,
							  ""activitySpecificData"": """"
							},
							""prerequisites"": [
							  ""7b826500-ef21-474c-be84-b8aeda10f228""
							],
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""TextExpert_Icon\"",\r\n  \""menuText\"": \""habitat, absorb\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""b799c431-4498-4e6c-89d1-1256fd48ad9d"",
							""description"": ""Generated Menu Element for block [b799c431-4498-4e6c-89d1-1256fd48ad9d]"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""a262764d-f992-44df-a23f-ef837c6bad78"",
							  ""activity"": ""WordWarehouse"",
							  ""dataset"": 15,
							  ""activitySpecificData"": """"
							},
							""prerequisites"": [
							  ""cca4b1d8-bb35-4f66-9f4e-579a4cad8cad""
							],
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""WordWarehouse_Icon\"",\r\n  \""menuText\"": \""habitat, absorb, sweaty\"",\r\n  \""secondaryIcon\"": \""PlusSign\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""180a90d7-72bf-4fd6-aff7-936fc2b1f159"",
							""description"": ""Generated Menu Element for block [180a90d7-72bf-4fd6-aff7-936fc2b1f159]"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""af266a40-687d-4c4f-873d-f6541bc299fc"",
							  ""activity"": ""TimeToRead"",
							  ""dataset"": 1012,
							  ""activitySpecificData"": """"
							},
							""prerequisites"": [
							  ""b799c431-4498-4e6c-89d1-1256fd48ad9d""
							],
							""uiMetadata"": ""{\r\n  \""menuText\"": \""Book and Questions\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  }
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""SubMenuIcon\"",\r\n  \""menuText\"": \""Text Features\""\r\n}"",
						""captive"": false,
						""satisfied"": false
					  },
					  {
						""identifier"": ""a4f4590a-9eac-4453-96a2-83e1a99ede81"",
						""description"": ""Generated Menu Element for submenu [a4f4590a-9eac-4453-96a2-83e1a99ede81]"",
						""menuElements"": [
						  {
							""identifier"": ""71a3ce7d-c7f3-40b3-9028-411dfef34dd8"",
							""description"": ""Generated Menu Element for MyKindOfArt"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""4cab44f8-ed79-4170-924f-078f78300fbd"",
							  ""activity"": ""MyKindOfArt"",
							  ""dataset"": 3,
							  ""activitySpecificData"": """"
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""MyKindOfArt_Icon\"",\r\n  \""menuText\"": \""You and Your Blood<br>Your Pulse<br>(Venn Diagram)\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""acdc2b4b-afd8-4dae-b64c-344bd6546dfa"",
							""description"": ""Generated Menu Element for block [acdc2b4b-afd8-4dae-b64c-344bd6546dfa]"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""35bfb3ee-d037-4a7a-8881-30b29e855087"",
							  ""activity"": ""WordWarehouse"",
							  ""dataset"": 17,
							  ""activitySpecificData"": """"
							},
							""prerequisites"": [
							  ""71a3ce7d-c7f3-40b3-9028-411dfef34dd8""
							],
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""WordWarehouse_Icon\"",\r\n  \""menuText\"": \""extensive, tube, habitat\"",\r\n  \""secondaryIcon\"": \""PlusSign\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""50e70710-dbc5-44d3-8d8f-04794d3ba23c"",
							""description"": ""Generated Menu Element for block [50e70710-dbc5-44d3-8d8f-04794d3ba23c]"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""0b54a4ff-7206-4025-a51e-2e639bee48ee"",
							  ""activity"": ""TimeToRead"",
							  ""dataset"": 3012,
							  ""activitySpecificData"": """"
							},
							""prerequisites"": [
							  ""acdc2b4b-afd8-4dae-b64c-344bd6546dfa""
							],
							""uiMetadata"": ""{\r\n  \""menuText\"": \""Book and Questions\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  }
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""SubMenuIcon\"",\r\n  \""menuText\"": \""Compare and Contrast\""\r\n}"",
						""captive"": false,
						""satisfied"": false
					  },
					  {
						""identifier"": ""422c7111-958e-4e75-8bf9-85c94e0f64fc"",
						""description"": ""Generated Menu Element for submenu [422c7111-958e-4e75-8bf9-85c94e0f64fc]"",
						""menuElements"": [
						  {
							""identifier"": ""609067d8-c9d2-4842-af39-ac5d049a8bf4"",
							""description"": ""Generated Menu Element for IntroToMainIdea"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""bc7bb920-dea5-424f-ba58-709591898e27"",
							  ""activity"": ""IntroToMainIdea"",
							  ""dataset"": 1,
							  ""activitySpecificData"": """"
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""IntroToMainIdea_Icon\"",\r\n  \""menuText\"": \""Intro to Main Idea \""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""534af7f5-0bd8-4448-9d90-6fe10caf49e7"",
							""description"": ""Generated Menu Element for block [534af7f5-0bd8-4448-9d90-6fe10caf49e7]"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""4d9dae04-88e3-4748-b2ed-2db44ad1c18d"",
							  ""activity"": ""DecodableBooks"",
							  ""dataset"": 3007,
							  ""activitySpecificData"": ""<Mode>ListenToStory</Mode>""
							},
							""prerequisites"": [
							  ""609067d8-c9d2-4842-af39-ac5d049a8bf4""
							],
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""LB_MainIdea5\"",\r\n  \""menuText\"": \""Book (Listen) and Questions\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  }
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""SubMenuIcon\"",\r\n  \""menuText\"": \""Main Idea\""\r\n}"",
						""captive"": false,
						""satisfied"": false
					  }
					],
					""uiMetadata"": ""{\r\n  \""icon3d\"": \""Graphs\"",\r\n  \""icon2d\"": \""Graphs\"",\r\n  \""highlightColor\"": \""#FFFFFF\""\r\n}"",
					""captive"": false,
					""satisfied"": false
				  },
				  {
					""identifier"": ""1aaee981-1889-40f5-95a1-01dd150b3601"",
					""description"": ""Understanding Literature"",
					""menuElements"": [
					  {
						""identifier"": ""a923d05a-705e-4284-b750-8c27ec39ead7"",
						""description"": ""Generated Menu Element for IntroToInferentialQuestions"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""ffd8493c-c2ae-45d2-a43a-76b99d3993ca"",
						  ""activity"": ""IntroToInferentialQuestions"",
						  ""dataset"": 1,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""IntroToInferentialQuestions_Icon\"",\r\n  \""menuText\"": \""Inferential Questions\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""eb95b5f9-e214-4195-8aea-e480becd23d3"",
						""description"": ""Generated Menu Element for submenu [eb95b5f9-e214-4195-8aea-e480becd23d3]"",
						""menuElements"": [
						  {
							""identifier"": ""661f2750-0870-4683-903c-0a9a30f19da4"",
							""description"": ""Generated Menu Element for MapItOut"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""2b4a2035-de8b-42b1-a5f7-8445a2c9cd67"",
							  ""activity"": ""MapItOut"",
							  ""dataset"": 5,
							  ""activitySpecificData"": """"
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""MapItOut_Icon\"",\r\n  \""menuText\"": \""Setting, Characters and Events\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""c8a558ec-0f10-4a72-9c2c-d238909d2b33"",
							""description"": ""Generated Menu Element for block [c8a558ec-0f10-4a72-9c2c-d238909d2b33]"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""481d58c7-281f-4cc2-aacd-deeac19d3829"",
							  ""activity"": ""DecodableBooks"",
							  ""dataset"": 3013,
							  ""activitySpecificData"": ""<Mode>ListenToStory</Mode>""
							},
							""prerequisites"": [
							  ""661f2750-0870-4683-903c-0a9a30f19da4""
							],
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""LB_StoryMap5\"",\r\n  \""menuText\"": \""Book (Listen) and Questions\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  }
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""SubMenuIcon\"",\r\n  \""menuText\"": \""Story Map\""\r\n}"",
						""captive"": false,
						""satisfied"": false
					  },
					  {
						""identifier"": ""92ac4e4d-0c2f-4c62-a7e7-c7027812af96"",
						""description"": ""Generated Menu Element for submenu [92ac4e4d-0c2f-4c62-a7e7-c7027812af96]"",
						""menuElements"": [
						  {
							""identifier"": ""c190de73-63c2-4046-a8bd-9534060f253e"",
							""description"": ""Generated Menu Element for FigurativelySpeaking"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""9d9230ed-61a6-4bd3-bc77-1c88cd06e2b7"",
							  ""activity"": ""FigurativelySpeaking"",
							  ""dataset"": 1,
							  ""activitySpecificData"": """"
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""FigurativelySpeaking_Icon\"",\r\n  \""menuText\"": \""Simile, part 1\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""dd5cd557-1e4b-4a78-8523-e5288490ab3c"",
							""description"": ""Generated Menu Element for FigurativelySpeaking"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""ca684754-7415-43fd-a4b0-6c3310e4ce91"",
							  ""activity"": ""FigurativelySpeaking"",
							  ""dataset"": 2,
							  ""activitySpecificData"": """"
							},
							""prerequisites"": [
							  ""c190de73-63c2-4046-a8bd-9534060f253e""
							],
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""FigurativelySpeaking_Icon\"",\r\n  \""menuText\"": \""Simile, part 2\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""0410dd2a-dba4-48ea-96cc-947bed20b2dc"",
							""description"": ""Generated Menu Element for FigurativeFinds"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""0234f543-3b1d-4f12-9909-d2eb558f61b1"",
							  ""activity"": ""FigurativeFinds"",
							  ""dataset"": 1,
							  ""activitySpecificData"": """"
							},
							""prerequisites"": [
							  ""dd5cd557-1e4b-4a78-8523-e5288490ab3c""
							],
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""FigurativeFinds_Icon\"",\r\n  \""menuText\"": \""Similes in:<br>The Ice Cream Cone<br>The Adventure\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  }
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""SubMenuIcon\"",\r\n  \""menuText\"": \""Similes\""\r\n}"",
						""captive"": false,
						""satisfied"": false
					  }
					],
					""uiMetadata"": ""{\r\n  \""icon3d\"": \""UnderstandingLit\"",\r\n  \""icon2d\"": \""UnderstandingLit\"",\r\n  \""highlightColor\"": \""#FFFFFF\""\r\n}"",
					""captive"": false,
					""satisfied"": false
				  },
				  {
					""identifier"": ""c4ed4f2f-aa3e-4caf-83a0-db90f70d413e"",
					""description"": ""Leveled Book 1"",
					""menuElements"": [
					  {
						""identifier"": ""f3273d3a-f15e-45d6-ad2e-c29e9324120c"",
						""description"": ""Generated Menu Element for block [f3273d3a-f15e-45d6-ad2e-c29e9324120c]"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""4c46031f-a4e0-48c1-8ac5-ae8e79eb6212"",
						  ""activity"": ""WordChop"",
						  ""dataset"": 1,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""AffixAction_Icon\"",\r\n  \""menuText\"": \""re-, -ion, -er, -or\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""3a9782ef-67f2-49c3-a6e1-fa4911d95fc5"",
						""description"": ""Generated Menu Element for WordATron"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""a5cc1e93-843d-4a36-a077-56a9598f5e21"",
						  ""activity"": ""WordATron"",
						  ""dataset"": 29,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""WordATron_Icon\"",\r\n  \""menuText\"": \""charity work, donation,volunteer\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""4c5db4e1-04d8-4d37-86d5-39674b514f93"",
						""description"": ""Generated Menu Element for DecodableBooks"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""033eba51-e360-40e5-b0d3-b87ee71d6b09"",
						  ""activity"": ""DecodableBooks"",
						  ""dataset"": 2029,
						  ""activitySpecificData"": ""<Mode>FindWord</Mode>""
						},
						""prerequisites"": [
						  ""f3273d3a-f15e-45d6-ad2e-c29e9324120c"",
						  ""3a9782ef-67f2-49c3-a6e1-fa4911d95fc5""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""DBS_FindWord\"",\r\n  \""menuText\"": \""Glossary Words\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""85255cb2-e100-4f6e-9462-7453626c332b"",
						""description"": ""Generated Menu Element for block [85255cb2-e100-4f6e-9462-7453626c332b]"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""356ad0ae-f16c-4bc8-8ebe-69e12b6fc8b6"",
						  ""activity"": ""DecodableBooks"",
						  ""dataset"": 2029,
						  ""activitySpecificData"": ""<Mode>ReadStory</Mode><Segment>Pre</Segment>""
						},
						""prerequisites"": [
						  ""4c5db4e1-04d8-4d37-86d5-39674b514f93""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""LB_13\"",\r\n  \""menuText\"": \""Book and Questions\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""9e28e59d-ab4e-47cc-9932-2b8429d63757"",
						""description"": ""Generated Menu Element for ResponseToText"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""c44c9331-c0b9-48b9-baf5-a1143f3c4d00"",
						  ""activity"": ""ResponseToText"",
						  ""dataset"": 47,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""85255cb2-e100-4f6e-9462-7453626c332b""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""ResponseToText_Icon\"",\r\n  \""menuText\"": \""Written Response\""\r\n}"",
						""satisfied"": true,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""e5148481-a8c0-4b90-b9e3-445cea3bb435"",
						""description"": ""Generated Menu Element for DecodableBooks"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""030dd886-35aa-4488-bbb2-bf2c1d276ef1"",
						  ""activity"": ""DecodableBooks"",
						  ""dataset"": 2029,
						  ""activitySpecificData"": ""<Mode>Record</Mode>""
						},
						""prerequisites"": [
						  ""9e28e59d-ab4e-47cc-9932-2b8429d63757""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""DBS_Record_Icon\"",\r\n  \""menuText\"": \""Fluency Practice\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""0717ad9c-cf26-42ef-8ea8-958376772552"",
						""description"": ""Generated Menu Element for submenu [0717ad9c-cf26-42ef-8ea8-958376772552]"",
						""menuElements"": [
						  {
							""identifier"": ""3d47cc26-a6eb-4dd9-8352-f8f01834c508"",
							""description"": ""Generated Menu Element for DecodableBooks"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""f5faa9d0-d214-4060-b38c-b4a7cea9e1e0"",
							  ""activity"": ""DecodableBooks"",
							  ""dataset"": 2029,
							  ""activitySpecificData"": ""<Mode>ReadStory</Mode>""
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""LB_13\"",\r\n  \""menuText\"": \""Book (Read)\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""946daebe-ddda-4b20-bde0-e62ac015451c"",
							""description"": ""Generated Menu Element for DecodableBooks"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""cf038dcb-5d8b-41d4-9a98-07fb7cad06a8"",
							  ""activity"": ""DecodableBooks"",
							  ""dataset"": 2029,
							  ""activitySpecificData"": ""<Mode>ListenToStory</Mode>""
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""LB_13\"",\r\n  \""menuText\"": \""Book (Listen)\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  }
						],
						""prerequisites"": [
						  ""9e28e59d-ab4e-47cc-9932-2b8429d63757"",
						  ""e5148481-a8c0-4b90-b9e3-445cea3bb435""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""SubMenuIcon\"",\r\n  \""menuText\"": \""Book<br>(Read or Listen)\""\r\n}"",
						""captive"": false,
						""satisfied"": false
					  }
					],
					""prerequisites"": [
					  ""1aaee981-1889-40f5-95a1-01dd150b3601""
					],
					""uiMetadata"": ""{\r\n  \""icon3d\"": \""CanDance\"",\r\n  \""icon2d\"": \""CanDance\"",\r\n  \""highlightColor\"": \""#FFFFFF\""\r\n}"",
					""captive"": false,
					""satisfied"": false
				  },
				  {
					""identifier"": ""c387c6d8-0542-4e51-bc3b-188cc92fa46b"",
					""description"": ""Leveled Book 2"",
					""menuElements"": [
					  {
						""identifier"": ""0ac26a9d-77ad-4963-a560-d9350d12e4f7"",
						""description"": ""Generated Menu Element for FixItUp"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""08ce3169-b8e3-47af-9c1f-a49f0a2ad060"",
						  ""activity"": ""FixItUp"",
						  ""dataset"": 9,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""FixItUp_Icon\"",\r\n  \""menuText\"": \""-al\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""8c39e6ca-a2c7-45d6-854e-13d868ce9341"",
						""description"": ""Generated Menu Element for WordATron"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""9033a85c-1d40-49db-ab91-0bc8b649a07f"",
						  ""activity"": ""WordATron"",
						  ""dataset"": 30,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""WordATron_Icon\"",\r\n  \""menuText\"": \""colonial, community, good citizen\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""e7783d44-4033-42ab-9705-b0dfd4fd12eb"",
						""description"": ""Generated Menu Element for DecodableBooks"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""186cc756-a370-4b7d-a4f8-e64cf938bee7"",
						  ""activity"": ""DecodableBooks"",
						  ""dataset"": 2030,
						  ""activitySpecificData"": ""<Mode>FindWord</Mode>""
						},
						""prerequisites"": [
						  ""0ac26a9d-77ad-4963-a560-d9350d12e4f7"",
						  ""8c39e6ca-a2c7-45d6-854e-13d868ce9341""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""DBS_FindWord\"",\r\n  \""menuText\"": \""Glossary Words\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""b8abcbe0-de03-4167-8558-f85d2e7704ed"",
						""description"": ""Generated Menu Element for block [b8abcbe0-de03-4167-8558-f85d2e7704ed]"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""69eb518a-25a3-45ff-87ba-02501e9d32b1"",
						  ""activity"": ""DecodableBooks"",
						  ""dataset"": 2030,
						  ""activitySpecificData"": ""<Mode>ReadStory</Mode><Segment>Pre</Segment>""
						},
						""prerequisites"": [
						  ""e7783d44-4033-42ab-9705-b0dfd4fd12eb""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""LB_14\"",\r\n  \""menuText\"": \""Book and Questions\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""402365d7-4809-4d60-bf6f-4b1aaabd7159"",
						""description"": ""Generated Menu Element for ResponseToText"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""efe0f712-8cf4-4124-8c67-a29b4dc72a17"",
						  ""activity"": ""ResponseToText"",
						  ""dataset"": 48,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""b8abcbe0-de03-4167-8558-f85d2e7704ed""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""ResponseToText_Icon\"",\r\n  \""menuText\"": \""Written Response\""\r\n}"",
						""satisfied"": true,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""23c55fd4-29ac-4a0b-b458-944d61673bff"",
						""description"": ""Generated Menu Element for FluentReader"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""0f82abbc-2e60-4fc8-9b25-4c58315b4233"",
						  ""activity"": ""FluentReader"",
						  ""dataset"": 37,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""402365d7-4809-4d60-bf6f-4b1aaabd7159""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""FluentReader_Icon\"",\r\n  \""menuText\"": \""Fluency Practice\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""88bc6dda-5309-494e-999c-51dffa80d50c"",
						""description"": ""Generated Menu Element for submenu [88bc6dda-5309-494e-999c-51dffa80d50c]"",
						""menuElements"": [
						  {
							""identifier"": ""eb837493-8fe1-4a66-aaf3-01a8a2a033fd"",
							""description"": ""Generated Menu Element for DecodableBooks"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""3a29eb56-7923-4201-90b7-05b705847647"",
							  ""activity"": ""DecodableBooks"",
							  ""dataset"": 2030,
							  ""activitySpecificData"": ""<Mode>ReadStory</Mode>""
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""LB_14\"",\r\n  \""menuText\"": \""Book (Read)\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  },
						  {
							""identifier"": ""ef6967bc-d58d-402b-8bda-383803db9745"",
							""description"": ""Generated Menu Element for DecodableBooks"",
							""firstActivity"": {
							  ""sequenceIdentifier"": ""e3080358-3b5b-4c46-ae1a-652c058afd4f"",
							  ""activity"": ""DecodableBooks"",
							  ""dataset"": 2030,
							  ""activitySpecificData"": ""<Mode>ListenToStory</Mode>""
							},
							""uiMetadata"": ""{\r\n  \""icon2d\"": \""LB_14\"",\r\n  \""menuText\"": \""Book (Listen)\""\r\n}"",
							""satisfied"": false,
							""mostRecentlyPlayedMenuElement"": false
						  }
						],
						""prerequisites"": [
						  ""402365d7-4809-4d60-bf6f-4b1aaabd7159"",
						  ""23c55fd4-29ac-4a0b-b458-944d61673bff""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""SubMenuIcon\"",\r\n  \""menuText\"": \""Book<br>(Read or Listen)\""\r\n}"",
						""captive"": false,
						""satisfied"": false
					  }
					],
					""prerequisites"": [
					  ""c4ed4f2f-aa3e-4caf-83a0-db90f70d413e""
					],
					""uiMetadata"": ""{\r\n  \""icon3d\"": \""BensBigIdea\"",\r\n  \""icon2d\"": \""BensBigIdea\"",\r\n  \""highlightColor\"": \""#FFFFFF\""\r\n}"",
					""captive"": false,
					""satisfied"": false
				  },
				  {
					""identifier"": ""3a6f7bd2-f860-4ed0-bab7-90c17d8359a6"",
					""description"": ""AP Article 1"",
					""menuElements"": [
					  {
						""identifier"": ""ed4363bc-8786-4411-badc-f26527c39a81"",
						""description"": ""Generated Menu Element for block [ed4363bc-8786-4411-badc-f26527c39a81]"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""8b95840b-2641-4fe3-8833-2962ff846ad0"",
						  ""activity"": ""VocrabIsland"",
						  ""dataset"": 13,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""VocrabIsland_Icon\"",\r\n  \""menuText\"": \""janitor, frugal, stock, local\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""01beed4a-f596-4d94-813a-0cd4f401f497"",
						""description"": ""Generated Menu Element for VocabDash"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""cb945329-e760-42ee-941b-3cbb3cddd71d"",
						  ""activity"": ""VocabDash"",
						  ""dataset"": 129,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""ed4363bc-8786-4411-badc-f26527c39a81""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""VocabDash_Icon\"",\r\n  \""menuText\"": \""janitor, frugal, stock, local\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""8deb22cc-b09f-448d-851f-884021b360a9"",
						""description"": ""Generated Menu Element for block [8deb22cc-b09f-448d-851f-884021b360a9]"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""10a1cbc4-2f46-4fe2-92c8-29be51c99264"",
						  ""activity"": ""Newsbreak"",
						  ""dataset"": 13,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""01beed4a-f596-4d94-813a-0cd4f401f497""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""APArticle_Icon_13\"",\r\n  \""menuText\"": \""Surprise Millionaire Donated Millions\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""a4108fde-84d4-46ad-be29-6969b52085de"",
						""description"": ""Generated Menu Element for VocabDash"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""139b6c78-1f82-4d96-b973-4bbe039978b9"",
						  ""activity"": ""VocabDash"",
						  ""dataset"": 130,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""8deb22cc-b09f-448d-851f-884021b360a9""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""VocabDash_Icon\"",\r\n  \""menuText\"": \""janitor, frugal, stock, local\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  }
					],
					""prerequisites"": [
					  ""c387c6d8-0542-4e51-bc3b-188cc92fa46b""
					],
					""uiMetadata"": ""{\r\n  \""icon3d\"": \""ModestMan\"",\r\n  \""icon2d\"": \""ModestMan\"",\r\n  \""highlightColor\"": \""#FFFFFF\""\r\n}"",
					""captive"": false,
					""satisfied"": false
				  },
				  {
					""identifier"": ""fa41775b-beb1-4a2c-87d0-79831f44f885"",
					""description"": ""AP Article 2"",
					""menuElements"": [
					  {
						""identifier"": ""fc4ce3fa-00cd-45f5-b5d0-615b715ec217"",
						""description"": ""Generated Menu Element for block [fc4ce3fa-00cd-45f5-b5d0-615b715ec217]"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""8e91047e-e348-4512-bfe6-6ff2ecdb7850"",
						  ""activity"": ""VocrabIsland"",
						  ""dataset"": 14,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""VocrabIsland_Icon\"",\r\n  \""menuText\"": \""paddle, adhesive, version, gecko\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""abbb8e6a-b4b6-40f8-ae15-06fa1582599a"",
						""description"": ""Generated Menu Element for VocabDash"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""0b681e35-364d-4b51-b965-c29d459c0707"",
						  ""activity"": ""VocabDash"",
						  ""dataset"": 131,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""fc4ce3fa-00cd-45f5-b5d0-615b715ec217""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""VocabDash_Icon\"",\r\n  \""menuText\"": \""paddle, adhesive, version, gecko\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""023153d3-0a57-4d6d-8f68-a393aba84e65"",
						""description"": ""Generated Menu Element for block [023153d3-0a57-4d6d-8f68-a393aba84e65]"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""fb3d5039-3d6a-406f-ae81-9f9b0cd3465e"",
						  ""activity"": ""Newsbreak"",
						  ""dataset"": 14,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""abbb8e6a-b4b6-40f8-ae15-06fa1582599a""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""APArticle_Icon_14\"",\r\n  \""menuText\"": \""Students Invent Gecko Gloves\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""39b8acc0-b375-4a38-9e7a-941b770ce271"",
						""description"": ""Generated Menu Element for VocabDash"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""91c2a6a9-fc51-4184-b787-f78df20197c4"",
						  ""activity"": ""VocabDash"",
						  ""dataset"": 132,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""023153d3-0a57-4d6d-8f68-a393aba84e65""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""VocabDash_Icon\"",\r\n  \""menuText\"": \""paddle, adhesive, version, gecko\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  }
					],
					""prerequisites"": [
					  ""3a6f7bd2-f860-4ed0-bab7-90c17d8359a6""
					],
					""uiMetadata"": ""{\r\n  \""icon3d\"": \""GeckoPaddle\"",\r\n  \""icon2d\"": \""GeckoPaddle\"",\r\n  \""highlightColor\"": \""#FFFFFF\""\r\n}"",
					""captive"": false,
					""satisfied"": false
				  },
				  {
					""identifier"": ""46f029dd-ae66-4a0b-bb9e-76083f33d3af"",
					""description"": ""Test Readiness"",
					""menuElements"": [
					  {
						""identifier"": ""46c291c1-98b9-4389-91d2-d55844ed8fa8"",
						""description"": ""Generated Menu Element for TutorialScrollAndMultipleCorrect"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""e59b3a88-cabf-4ae0-abbe-49a262ee42c9"",
						  ""activity"": ""TutorialScrollAndMultipleCorrect"",
						  ""dataset"": 1,
						  ""activitySpecificData"": """"
						},
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""ReadingAce_Icon\"",\r\n  \""menuText\"": \""Tutorial: Scrollbar,  Multiple Corrects\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""827bf21d-2538-4004-b141-40e530cccaf5"",
						""description"": ""Generated Menu Element for TutorialSelectableTable"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""3fa3556c-ae3d-4e5d-97f2-da0e0aa9892c"",
						  ""activity"": ""TutorialSelectableTable"",
						  ""dataset"": 1,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""46c291c1-98b9-4389-91d2-d55844ed8fa8""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""ReadingAce_Icon\"",\r\n  \""menuText\"": \""Tutorial: Table Questions\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  },
					  {
						""identifier"": ""c6120f38-46ba-4366-bf9a-12c06f549a28"",
						""description"": ""Generated Menu Element for ReadingAce"",
						""firstActivity"": {
						  ""sequenceIdentifier"": ""eb31d3e9-c7f3-4468-8518-31373edaa32e"",
						  ""activity"": ""ReadingAce"",
						  ""dataset"": 5,
						  ""activitySpecificData"": """"
						},
						""prerequisites"": [
						  ""46c291c1-98b9-4389-91d2-d55844ed8fa8"",
						  ""827bf21d-2538-4004-b141-40e530cccaf5""
						],
						""uiMetadata"": ""{\r\n  \""icon2d\"": \""ReadingAce_Icon\"",\r\n  \""menuText\"": \""Margo's Mistake\""\r\n}"",
						""satisfied"": false,
						""mostRecentlyPlayedMenuElement"": false
					  }
					],
					""uiMetadata"": ""{\r\n  \""icon3d\"": \""BoomerangBoyWings\"",\r\n  \""icon2d\"": \""BoomerangBoyWings\"",\r\n  \""highlightColor\"": \""#FFFFFF\""\r\n}"",
					""captive"": false,
					""satisfied"": false
				  }
				]
			  }
			}";
		#endregion


		#region instance variables
		/// <summary>
		/// Automation service received by the constructor. It is used for setup in the constructor,
		/// for the end-of-activity check at the start of each IntroState1 call, and for both
		/// error-logging paths. Without it, the state method cannot run at all, because it is
		/// dereferenced before any try block.
		/// </summary>
		private IAutomation _automation;
		/// <summary>
		/// Camera service from the constructor. The same instance is also passed to the Ruins base
		/// constructor, so this field and the base hold the same object.
		/// </summary>
		private ICameras _cameras;

		/// <summary>
		/// Taken from dependencies.Logger in the constructor instead of being a separate parameter.
		/// IntroState1 writes one Info line when the switch handles interaction 0 and one when it
		/// handles interaction 1. Nothing is logged for other interactions.
		/// </summary>
		private ILogger _logger;

		/// <summary>
		/// Interaction index for the state call in progress, copied from StateManager.Interaction
		/// as the first step inside the outer try. It is -1 until some IntroState1 call gets past
		/// the end-activity check. When that check ends the activity, the field keeps whatever
		/// value the previous call left. The switch reads this field, not StateManager, so both
		/// values agree only for the current call.
		/// </summary>
		private int _currentInteraction = -1;
		#endregion instance variables

		#region Constructors

		/// <summary>
		/// The base receives the arguments in a different order from this signature: dependencies,
		/// cameras, dynamicDataProvider, previousActivityData. If either signature changes, check
		/// the order against the base constructor. The automation service is the only extra
		/// parameter this subclass adds. The base constructor finishes before any line of this body
		/// runs.
		/// </summary>
		public Test_Ruins (
				ActivityDependencies dependencies,
				IDynamicDataProvider dynamicDataProvider,
				IPreviousActivityData previousActivityData,
				ICameras cameras,
				IAutomation automation
			)
			: base(dependencies, cameras, dynamicDataProvider, previousActivityData)
		{
			// Stores the camera service on this subclass in addition to the copy handed to the
			// base.
			_cameras = cameras;
			// Must be assigned before the SetupAutomation call at the end of this constructor,
			// because that call goes through this field. IntroState1 also dereferences the field
			// on its first line with no null check, so a null automation argument makes the first
			// state call throw outside any try block.
			_automation = automation;

			// Get logger object for error and other debug logging
			_logger = dependencies.Logger;

			// Setup automation framework and tasks
			_automation.SetupAutomation(this, true);
		}
		#endregion Constructors

		#region State 1 [ Intro ]

		// Interactions: 0 - Load intro screen, 1 - Load scene
		// Play Sound: None
		// Show Text: None
		// Next Button: None
		// Captures Response(s): None
		// Camera Actions: None
		// Environment Actions: None
		// Animations: None

		[StateAttribute(1)]
		public void IntroState1()
		{
			// Automation check for ending activity
			if (_automation.CheckToEndActivity())
			{
				// Reached only when automation says the activity should end. The inherited LetsGo
				// runs in place of the intro. Intro_State, the interaction bookkeeping and the
				// menu injection are all skipped for this call. LetsGo is not wrapped in either
				// try block, so an exception from it or from CheckToEndActivity leaves this method
				// unlogged.
				LetsGo();
				// Returning here keeps the rest of the state from running after LetsGo. Without
				// it, the intro logic and the menu assignment would still execute on a call that
				// automation marked as ending the activity.
				return;
			}

			// Catch all exceptions and log them through the automation framework.

			Exception exception;

			// The outer try catches anything thrown after the end-activity check and outside the
			// inner try: reading StateManager, the logger calls, JSON deserialization, and
			// assignment of the menu elements. Such errors go to LogAutomationError. Errors from
			// the intro logic itself are caught by the inner try and go to LogActivityError, so
			// the two logs tell activity faults apart from faults in this automation wrapper.
			try
			{
				// The current interaction in this state we are processing
				_currentInteraction = base.StateManager.Interaction;

				// Interactions: 0 - Load intro screen, 1 - done
				#region code for state: IntroState1
				try
				{
					// Runs the inherited intro logic for every interaction, before the switch
					// below. On interaction 0 it therefore runs before this call stores the
					// embedded menu on test_previousActivityData. Any menu data the intro reads
					// during that call is whatever the previous-activity data already held. If the
					// intro needs the injected menu on its first interaction, the assignment would
					// have to move ahead of this line.
					Intro_State();
				}
				catch (Exception ex)
				{
					// Keeps the caught exception in the shared local, which is declared outside
					// both try blocks so either catch can assign it before logging.
					exception = ex;
					// Reports the intro failure with the state and interaction read from
					// StateManager at this moment. Execution then continues into the switch, so on
					// interaction 0 a failing Intro_State still leads to the menu being
					// deserialized and stored. Example: if Intro_State throws at state 1,
					// interaction 0, the error is logged with 1 and 0, and the menu elements are
					// still assigned afterwards.
					_automation.LogActivityError(exception, base.StateManager.State, base.StateManager.Interaction);
				}

				// Branches on the copied interaction index. Only 0 and 1 have cases. Any other
				// value, for example 2, matches nothing, so that call does only the end-activity
				// check, Intro_State and any error logging. No interaction-specific work and no
				// Info log line happen for it.
				switch (_currentInteraction)
				{
					// First interaction of the intro. Besides logging, it is the only place in
					// this class that replaces the base's dynamic data with the embedded constant.
					// Interaction 1 does not repeat the load, so the menu stored here has to
					// persist on test_previousActivityData for the later interactions to see it.
					case 0: // Load splash screen
						// Info entry marking the splash-screen interaction. It is written after
						// Intro_State has already run for this call, so its position in the log
						// follows any intro output or error logged for interaction 0.
						_logger.Info("@@@@ INFO @@@@ - Load Splash Screen");

						// Simulate the DynamicDataProvider
						GetSequenceAssignmentResponse sequenceResponse = base.test_dynamicDataProvider.GetFromJson<GetSequenceAssignmentResponse>(ValidSequenceAssignmentResponseMenu);
						// Parses the constant into a GetSequenceAssignmentResponse, then copies
						// only the menuElements list under makeMenuSelection onto the
						// previous-activity data. The level id is not carried over. After this
						// line MenuElements holds the eight top-level groups, and deeper entries
						// are reached through each group's own menuElements. If the constant fails
						// to parse, the exception skips this assignment and is logged by the outer
						// catch as an automation error. Any MenuElements value set earlier is left
						// as it was.
						base.test_previousActivityData.MenuElements = sequenceResponse.MakeMenuSelection.MenuElements;
						// Ends interaction 0 with the menu in place. No further work in this call
						// depends on the menu having been stored.
						break;
					// Second interaction of the intro. It only logs. Intro_State has already run
					// above for this interaction, and the menu assigned during interaction 0 is
					// expected to still be present on the base's previous-activity data.
					case 1: // Load scene
						// Info entry marking the scene-load interaction. As with interaction 0, it
						// follows any output or error from Intro_State for this call.
						_logger.Info("@@@@ INFO @@@@ - Load Scene");

						// Nothing else runs for interaction 1 in this class, so any scene loading
						// comes only from the Intro_State call above.
						break;
				}
				#endregion

			}
			catch (Exception ex)
			{
				// Reached for failures outside Intro_State, such as JSON parsing, the menu
				// assignment or the logger. The exception is stored in the same local the inner
				// catch uses, and the method then returns normally, so the state manager never
				// sees the error.
				exception = ex;
				// Logs with the state and interaction read from StateManager at catch time, not
				// with the copied _currentInteraction. The two are the same unless the read of
				// StateManager.Interaction at the top of the try is what threw. In that case
				// _currentInteraction keeps its earlier value, for example -1 on a first call.
				_automation.LogAutomationError(exception, base.StateManager.State, base.StateManager.Interaction);
			}
		}
		#endregion State 1 [ Intro ]
	}
}
