/*
 * Avatar customization picker whose Select overloads do nothing, so every selection is ignored.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
	public class NoopPicker : AvatarCustomizationPicker
	{
		public NoopPicker()
		{ }

		public override void Select(int id)
		{}

		public override void Select(Color color, bool dragging)
		{}

		public override void Select(float value, bool dragging)
		{}
	}
}
