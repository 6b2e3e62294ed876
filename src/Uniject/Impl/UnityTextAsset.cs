/*
 * Wraps a TextAsset that may be null: Bytes then gives null and Text gives an empty string.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityTextAsset : ITextAsset
	{
		private readonly TextAsset _textAsset;

		public UnityTextAsset(TextAsset textAsset)
		{
			_textAsset = textAsset;
		}

		public byte[] Bytes
		{
			get
			{
				return _textAsset != null ? _textAsset.bytes : null;
			}
		}

		public string Text
		{
			get
			{
				return (_textAsset != null) ? _textAsset.text : string.Empty;
			}
		}
	}
}
