/*
 * Static word and icon data for a rhyming introduction activity: one list of end-screen words and
 * one list of interactive rounds. Each word is paired with a graphic key string. Both lists are
 * public, static and mutable, so any change to them is seen by every reader.
 */
using System.Collections.Generic;
using QuaviTix;

namespace SelvoVel.RimasIntroduccion
{
    public class RimasIntroduccionData
    {
        /// <summary>
        /// One end-screen item, made of a word and the key of the graphic shown with it.
        /// </summary>
        public class EndActivityData
        {
            public string TextToDisplay { get; set; }
            public string GraphicToDisplay { get; set; }
        }

        /// <summary>
        /// The four entries form two rhyming pairs in order: luna/cuna, then paleta/maleta.
        /// </summary>
        public static List<EndActivityData> EndData = new List<EndActivityData>
        {
            new EndActivityData { TextToDisplay = "luna", GraphicToDisplay = "icon_moon" },
            new EndActivityData { TextToDisplay = "cuna", GraphicToDisplay = "icon_crib" },
            new EndActivityData { TextToDisplay = "paleta", GraphicToDisplay = "icon_lollipop" },
            new EndActivityData { TextToDisplay = "maleta", GraphicToDisplay = "icon_suitcase" }
        };

        /// <summary>
        /// One round: a main word, a target word that rhymes with it in every entry, and a Dis word
        /// that does not. Each word has its own graphic key.
        /// </summary>
        public class InteractivePartData
        {
            public string MainTextToDisplay { get; set; }
            public string MainGraphicToDisplay { get; set; }
            public string TargetTextToDisplay { get; set; }
            public string TargetGraphicToDisplay { get; set; }
            public string DisTextToDisplay { get; set; }
            public string DisGraphicToDisplay { get; set; }
        }

        /// <summary>
        /// Property order differs between entries. This has no effect, because object initializers
        /// assign by name.
        /// </summary>
        public static List<InteractivePartData> Data = new List<InteractivePartData>
        {
            new InteractivePartData { MainTextToDisplay = "rata", MainGraphicToDisplay = "icon_rat", TargetTextToDisplay = "lata", TargetGraphicToDisplay = "icon_can", DisTextToDisplay = "maiz", DisGraphicToDisplay = "icon_corn" },
            new InteractivePartData { MainTextToDisplay = "niña", MainGraphicToDisplay = "icon_girl", DisTextToDisplay = "ropa", DisGraphicToDisplay = "icon_clothes", TargetTextToDisplay = "piña", TargetGraphicToDisplay = "icon_pineapple" },
            new InteractivePartData { MainTextToDisplay = "rama", MainGraphicToDisplay = "icon_branch", DisTextToDisplay = "toro", DisGraphicToDisplay = "icon_bull", TargetTextToDisplay = "cama", TargetGraphicToDisplay = "icon_bed" },
            new InteractivePartData { MainTextToDisplay = "sopa", MainGraphicToDisplay = "icon_soup", TargetTextToDisplay = "ropa", TargetGraphicToDisplay = "icon_clothes", DisTextToDisplay = "taza", DisGraphicToDisplay = "icon_cup" }
        };
    }
}
