/*
 * Contract for a single item that a component shows, such as an answer or a drag-and-drop target
 * or option. It exposes the item's text, audio, sprites, geometry and visual state, and raises
 * press events for input. It is downloadable, needs layout and must be disposed.
 */
using System;
using ValneRex.Sprites;
using QuaviTix;
using System.Collections.Generic;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Enum;

namespace ValneRex.Components.CommonData
{
	public interface IAssessmentItem: IDownloadable, ILayoutRequired, IDisposable
	{
		event EventHandler<PressEventArgs> PressBegan;

		event EventHandler<PressEventArgs> Pressed;

		string ID { get; }

		/// <summary>
		/// Each item's IncorrectAttempts is settable, unlike the component's get-only count.
		/// </summary>
		int IncorrectAttempts { get; set; }

		bool IsHighlighted { get; }
		
		bool Visible { get; set; }

		IText Text { get; }

		IText AdditionalText { get; }

		IAudio Audio { get; }

		AudioType? AudioType { get; }

		Dictionary<string, IAudio> AdditionalAudio { get; set; }

		string SkillName { get; }

		IRectangleSprite Container { get; }

		ISprite Sprite { get; }

		SpriteType? SpriteType { get; }

		IGraphic BackgroundSprite { get; set; }
		
		Point Location { get; set; }
		
		Point StartLocation { get; set;}

		double Width { get; set; }

		double Height { get; set; }

		bool IsFinished { get; set; }

		float Opacity { get; set; }

		void ShowAdditionalText();

		void HideAdditionalText();
		
		void Layout();

		void Enable();

		void Disable();

		/// <summary>
		/// glow defaults to .30f.
		/// </summary>
		void Highlight(float glow = .30f);

		void Unhighlight();

		void StartFlashing();

		void StopFlashing();

		void Gray();

		void Ungray();

		void DisableDragging();

		/// <summary>
		/// Takes a float duration in milliseconds, a target opacity and an int delay, and returns a
		/// WaitEvent.
		/// </summary>
		WaitEvent FadeTo(float milliseconds, float opacity, int delayMs = 0);

		IRectangleSprite TestMediaContainer { get; }

		bool IsEnabled { get; }
		
		/// <summary>
        /// Whether the object is grayed.
        /// </summary>
		bool IsGrayed { get; }

	}
}
