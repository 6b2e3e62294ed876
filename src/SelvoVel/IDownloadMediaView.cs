/*
 * Media download screen. Callers set nullable download and extraction progress and the last queued
 * item, and can show or hide it. ShowFailure takes a retry callback, a message and optional
 * details.
 */
using System;

namespace SelvoVel
{
	public interface IDownloadMediaView
	{
		int? DownloadProgress {set;}

		int? ExtractionProgress {set;}

		string LastQueued {set;}

		bool IsShowingError {get;}
	
		void Show();

		void ShowFailure(Action retryCallback, string message, string errorDetails = "");

		void Hide();
		
		void Update();
		
		string HelpText { get; set; }
	}
}
