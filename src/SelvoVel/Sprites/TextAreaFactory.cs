/*
 * Creates a new text area on each call, passing it the shared text area controller factory and
 * rectangle factory rather than a finished controller.
 */
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    public class TextAreaFactory : ITextAreaFactory
    {
        private readonly Uniject.ITextAreaControllerFactory _textAreaControllerFactory;
        private readonly IRectangleFactory _rectangleFactory;

        public TextAreaFactory(IRectangleFactory rectangleFactory, Uniject.ITextAreaControllerFactory textAreaControllerFactory)
        {
            _rectangleFactory = rectangleFactory;
            _textAreaControllerFactory = textAreaControllerFactory;
        }

        public ITextArea Create()
        {
            return new TextArea(_textAreaControllerFactory, _rectangleFactory);
        }
    }
}
