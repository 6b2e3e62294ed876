/*
 * Relays Unity messages from this component to a plain receiver object set through Receiver. Every
 * handler first checks the receiver. When it is missing, the handler logs an error naming the
 * GameObject and returns, so Update logs every frame until a receiver is assigned. Destroying the
 * object disposes the receiver.
 */
using Lanvania.Mercury.Utility;
using UnityEngine;

namespace Lanvania.Mercury
{
	public class MonoBehaviourHook : MonoBehaviour, IMonoBehaviourHook
	{
		public string ReceiverName;

		private IMonoBehaviourHookReceiver _receiver;

		public IMonoBehaviourHookReceiver Receiver
		{
			get { return _receiver; }
			set { _receiver = value; }
		}

		/// <summary>
		/// Records the receiver's type name in the public field, so the receiver must be set before
		/// Start for the name to appear.
		/// </summary>
		public void Start()
		{
			if (ReceiverIsNull())
				return;

			ReceiverName = _receiver.GetType().Name;
		}

		public void Update()
		{
			if (ReceiverIsNull())
				return;

			_receiver.Update();
		}

		public void OnDestroy()
		{
			if (ReceiverIsNull())
				return;

			_receiver.Dispose();
		}

		public void OnClick()
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnClick();
		}

		public void OnPress(bool pressed)
		{
			if (ReceiverIsNull())
				return;

			if(pressed)
			{
				_receiver.OnPress();
			}
			else
			{
				_receiver.OnRelease();
			}
		}

		/// <summary>
		/// The three mouse press, release and click handlers do nothing while Utilities.InputOverUI
		/// returns true, so the receiver gets none of those calls then.
		/// </summary>
		public void OnMouseUp() 
		{
			if (ReceiverIsNull() || Utilities.InputOverUI()) 
			{
				return;
			}

			_receiver.OnRelease();
		}

		public void OnMouseDown() 
		{
			if (ReceiverIsNull() || Utilities.InputOverUI()) 
			{
				return;
			}

			_receiver.OnPress();
		}

		/// <summary>
		/// Unity sends this only when the button is released over the same collider it was pressed
		/// on.
		/// </summary>
		public void OnMouseUpAsButton() 
		{
			if (ReceiverIsNull() || Utilities.InputOverUI()) 
			{
				return;
			}

			_receiver.OnClick();
		}

		public void OnMouseDrag()
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnMouseDrag();
		}

		public void OnTriggerEnter(Collider collider)
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnTriggerEnter(collider);
		}

		public void OnTriggerExit(Collider collider)
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnTriggerExit(collider);
		}

		public void OnTriggerStay(Collider collider)
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnTriggerStay(collider);
		}

		public void OnCollisionEnter(Collision collision)
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnCollisionEnter(collision);
		}

		public void OnCollisionExit(Collision collision)
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnCollisionExit(collision);
		}

		public void OnCollisionStay(Collision collision)
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnCollisionStay(collision);
		}

		public void OnDrawGizmosSelected()
		{
			if (ReceiverIsNull())
				return;

			_receiver.OnDrawGizmosSelected();
		}

		private bool ReceiverIsNull()
		{
			if (_receiver == null)
			{
				Debug.LogError("Missing Controller on " + gameObject.name);
				return true;
			}
			return false;
		}
	}
}
