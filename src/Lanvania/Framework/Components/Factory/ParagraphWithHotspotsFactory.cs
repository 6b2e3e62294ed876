/*
 * Creates ParagraphWithHotspots components from a paragraph with blanks, its correct words and
 * optional context clues, passing the stored text factory, rectangle factory and logger to each
 * one. Unlike the other factories here, it takes the concrete TextFactory and RectangleFactory
 * types.
 */
using SelvoVel.Sprites; 
using Lanvania.Framework.Components.Implementation;                                                    
using ValneRex.Components;                                                                   
using ValneRex.Factory;                                                                                                             
using ValneRex.Framework;                                                                                                           
using System.Collections.Generic;                                                                     

namespace Lanvania.Framework.Components.Factory
{
    public class ParagraphWithHotspotsFactory : IParagraphWithHotspotsFactory
    {
        private readonly TextFactory _textFactory;
        private readonly RectangleFactory _rectangleFactory;
        private readonly ILogger _logger;


        public ParagraphWithHotspotsFactory(TextFactory txtFactory, RectangleFactory rectFactory, ILogger logger)
        {
            _textFactory = txtFactory;
            _rectangleFactory = rectFactory;
            _logger = logger;
        }

        /// <summary>
        /// The defaults give a 350 by 300 area at font size 22, and contextClues may stay null.
        /// Passing setupHotspots as false returns the component without SetUpHotSpots having been
        /// called, leaving that call to the caller.
        /// </summary>
        public IParagraphWithHotspots Create(string withBlanks, List<string> correctWords, List<string> contextClues = null, 
            int fontSize = 22, int width = 350, int height = 300,
            bool setupHotspots = true)
        {
            var retVal = new ParagraphWithHotspots(_textFactory, _rectangleFactory, _logger, withBlanks, correctWords,
                contextClues, fontSize, width, height);
            if (setupHotspots)
            {
                retVal.SetUpHotSpots();
            }
            return retVal;
        }
    }
}
