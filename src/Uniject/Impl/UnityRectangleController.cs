/*
 * Keeps a colored plane and its reported size in step: Initialize builds the plane, Resize and
 * SetColor change it, and each refreshes the object name from the stored values.
 */
using SelvoVel.Extensions;
using ValneRex.Framework;
using Uniject.ActivityFramework;
using Color = QuaviTix.Color;

namespace Uniject.Impl
{
	public class UnityRectangleController : UnitySpriteController, IRectangleController
	{
		private float _actualWidth;
		private float _actualHeight;
		private Color _color;

		public UnityRectangleController( IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger) : base( gameObjectFactory, tween, logger)
		{
		}

		/// <summary>
		/// Reports the size last given to Initialize or Resize rather than a measured one, so it
		/// reads zero before either runs.
		/// </summary>
		public override float ActualWidth { get { return _actualWidth; } }
		public override float ActualHeight { get { return _actualHeight; } }

		public void Initialize( int width, int height)
		{
			_actualWidth = width;

			_actualHeight = height;

			GameObject.GetUtilities().AddSimplePlane(width, height);
			GameObject.Renderer.Material.SetShader("Custom/ColorFillSprite");

			UpdateName();
		}

		public virtual void Resize(int width, int height)
		{
			_actualWidth = width;
			_actualHeight = height;
			GameObject.GetUtilities().ResizePlane(width, height);
			UpdateName();
		}

		public void SetColor(Color color)
		{
			_color = color;
			GameObject.GetUtilities().SetPlaneColor(color.ToUnityColor());
			UpdateName();
		}

		void UpdateName() 
		{
			// The name holds color and size, so a 40 by 20 rectangle's name ends in _40x20; it is
			// skipped when the object is null or destroyed.
			if (GameObject != null && !GameObject.Destroyed)
				GameObject.Name = "Sprite_RectangleSprite_" + _color.ToHexColor() + "_" + _actualWidth + "x" + _actualHeight;
		}
	}
}
