/*
 * Wraps a string in a new SelectableText that shares the factory's text factory.
 */
using SelvoVel.Sprites;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Factory;


namespace Lanvania.Framework.Components.Factory
{
    public class SelectableTextFactory: ISelectableTextFactory
    {
        /// <summary>
        /// The concrete TextFactory is held rather than an interface, and every created item
        /// receives this same instance.
        /// </summary>
        protected readonly TextFactory _textFactory;
                
        public SelectableTextFactory(TextFactory factory)
        {
            _textFactory = factory;
        }

        public ISelectableText Create(string txt)
        {
            return new SelectableText(txt, _textFactory);
        }
    }
}
