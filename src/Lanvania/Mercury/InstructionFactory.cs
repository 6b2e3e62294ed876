/*
 * Hands out a single instruction player, built on the first request and returned unchanged on
 * every later call. It is built from the injected audio, message box, timer and logger services
 * plus the shared InfoDialog audio source.
 */
using UnityEngine;
using ValneRex.Framework;

namespace Lanvania.Mercury
{
	public class InstructionFactory : IInstructionFactory
	{
		IAudioSourceFactory _audioSourceFactory;
		IAudioSourceManager _audioSourceManager;
		IMessageBox _messageBox;
		ITimerFactory _timerFactory;
		ValneRex.Framework.ILogger _logger;

		JungleHabitatInstruction _instruction;

		public InstructionFactory(IAudioSourceFactory audioSourceFactory,
			IAudioSourceManager audioSourceManager,
			IMessageBox messageBox,
			ITimerFactory timerFactory,
			Interface.Framework.ILogger logger)
		{
			_audioSourceFactory = audioSourceFactory;
			_audioSourceManager = audioSourceManager;
			_messageBox = messageBox;
			_timerFactory = timerFactory;
			_logger = logger;
		}

		public IInstruction GetInstructionPlayer()
		{
			if(_instruction == null)
			{
				// Getting the InfoDialog source also registers it as the manager's dialog source,
				// which ducking depends on.
				_instruction = new JungleHabitatInstruction(_audioSourceManager, _messageBox, _timerFactory, _logger, _audioSourceFactory.Get2DAudioSource(AudioSourceType.InfoDialog));
			}
			return _instruction;
		}
	}
}
