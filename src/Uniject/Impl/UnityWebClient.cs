/*
 * Runs one Unity WWW request and reports its outcome through events and a task. Each constructor
 * creates or adopts a WWW and then calls Setup, which names the game object, creates the
 * TaskCompletionSource and attaches a WWWPoller component that does the work each frame. The
 * poller raises OnStart on its first update and fails the request once progress has stood still
 * longer than the timeout. Otherwise, on completion, it raises OnSuccess or OnFailure. On timeout
 * and on completion the task gets the client itself as its result rather than an exception, so
 * callers inspect Error. Dispose drops the client's WWW and hands cleanup to the poller.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityWebClient : IDisposable, IWebClient
	{
		readonly string _url;
		
		/// <summary>
		/// Seconds that progress may stay unchanged before the poller times out; it bounds stalls,
		/// not the total request time.
		/// </summary>
		float _timeout;
		
		WWW _www;

		/// <summary>
		/// When true, Texture, NonReadableTexture, AudioClip, Movie, Text and Bytes return null.
		/// </summary>
		private readonly bool _isAssetBundleClient;
		TaskCompletionSource<IWebClient> _tcs;
		WWWPoller _poller;
		/// <summary>
		/// True keeps the object across scene loads and lets FinishRequest destroy it.
		/// </summary>
		private bool _selfCleanup;
		/// <summary>
		/// Set only by a timeout; it overrides the WWW error and makes IsDone true.
		/// </summary>
		private string _error;

		public event EventHandler<WebClientArgs> OnStart;
		public event EventHandler<WebClientArgs> OnSuccess;
		public event EventHandler<WebClientArgs> OnFailure;

		public UnityWebClient(GameObjectBase gameObject, string url, float timeout, bool selfCleanup = false)
		{
			_url=url;
			_timeout = timeout;
			_www = new WWW(url);
			Setup(gameObject, selfCleanup);
		}

		public UnityWebClient(GameObjectBase gameObject, WWW www, bool isAssetBundleClient, float timeout, bool selfCleanup = false)
		{
			_url = www.url;
			_timeout = timeout;
			_www = www;
			_isAssetBundleClient = isAssetBundleClient;
			Setup(gameObject, selfCleanup);
		}


		public UnityWebClient(GameObjectBase gameObject, string url, byte[] postData, Dictionary<string,string> headers, float timeout, bool selfCleanup = false)
		{
			
			_url=url;
			_timeout = timeout;
			if (postData == null && headers == null)
			{
				_www = new WWW(url);
			}
			else
			{
				_www = new WWW(url,postData,headers);
				
			}
			Setup(gameObject, selfCleanup);
		}
		
	

		protected void Setup(GameObjectBase gameObject, bool selfCleanup)
		{
			gameObject.Name = "Web: (new) "+ _www.url;
	
			_tcs = new TaskCompletionSource<IWebClient>();
		
			_poller = new WWWPoller(gameObject,this);
			
			_selfCleanup = selfCleanup;
			if (selfCleanup)
			{
				gameObject.DontDestroyOnLoad();
			}

		}

		private WebClientArgs GetEventArgs()
		{
			return new WebClientArgs
			{
				Error = Error,
				Url = _url
			};
		}
		
		public void Dispose()
		{
			// Repeat calls return here once _www is null, so the poller is cleaned up once.
			if (_www == null)
			{
				return;
			}
			
			// The poller holds its own reference to the WWW, so its cleanup still works after this
			// field is cleared; Progress then reads 0.
			_www = null;

			if (null != _poller)
			{
				_poller.Cleanup();
				_poller = null;
			}
		}

		public bool IsDone
		{
			get { return _www.isDone || _error != null; }
		}

	
		public Task<IWebClient> CompletionTask
		{
			get { return _tcs.Task; }
		}

		public string Error
        {
            get
            {
                if (_error != null)
                {
                    return _error;
                }
                
                return _www != null ? _www.error : null;
            }
        }

        public ITexture2D Texture
        {
            get
            {
                if (_isAssetBundleClient)
                {
                    return null;
                }
                return new UnityTexture2D(_www.texture, true);
            }
        }

        public ITexture2D NonReadableTexture
        {
            get
            {
                if (_isAssetBundleClient)
                {
                    return null;
                }
                return new UnityTexture2D(_www.textureNonReadable, true);
            }
        }

        public IAudioClip AudioClip
        {
            get
            {
                if (_isAssetBundleClient)
                {
                    return null;
                }
                return new UnityAudioClip(_www.GetAudioClip(false, false), false);
            }
        }

        public IMovieTexture Movie
        {
            get
            {
                if (_isAssetBundleClient)
                {
                    return null;
                }
                var audioClip = _www.GetAudioClip(false, true, AudioType.OGGVORBIS);
                var movieTexture = _www.movie;

                // When the OGG clip read from the WWW has no samples and is not ready, the movie
                // texture's own audio clip is used instead.
                if (audioClip.samples == 0 && !audioClip.isReadyToPlay)
                {
                    audioClip = movieTexture.audioClip;
                }

                return new UnityMovieTexture(movieTexture, audioClip, true, false);
            }
        }

        public string Text
        {
            get
            {
                if (_isAssetBundleClient)
                {
                    return null;
                }
                return _www.text;
            }
        }

        public IAssetBundle AssetBundle
        {
            get
            {
                return new UnityAssetBundle(_www.assetBundle);
            }
        }

        public byte[] Bytes
        {
            get
            {
                if (_isAssetBundleClient)
                {
                    return null;
                }
                return _www.bytes;
            }
        }

        public float Progress
        {
            get { return _www != null ? _www.progress : 0f; }
        }

        public Dictionary<string, string> ResponseHeaders
        {
            // Headers are returned only for a finished request with no error; otherwise an empty
            // dictionary is returned, never null.
            get { return (_www != null && _www.isDone && string.IsNullOrEmpty(Error)) ? _www.responseHeaders : new Dictionary<string, string>(); }
        }

        protected class WWWPoller : ComponentBase
		{
			protected UnityWebClient _webClient;
			
			protected float _startTime;
			protected float _progressTime;
			protected float _lastProgress;
			private WWW _www;
			private bool _calledDispose;

			private bool _cleanupMode = false;
			private bool _started;

			protected bool _disposed;

            public WWWPoller(GameObjectBase gameObject, UnityWebClient uwc)
				:base(gameObject)
			{
				_webClient = uwc;
				// Captured here because the client's Dispose nulls its own field before calling
				// Cleanup, which still needs this reference.
				_www = uwc._www;
                _progressTime = _startTime = Time.time;
            }

			protected override void Update()
			{
				
				if (_cleanupMode)
				{
					CleanupUpdate();
				}
				else
				{
					NormalUpdate();
				}
				
			}

			protected void NormalUpdate()
			{
				if (!_started)
				{
					_webClient.OnStart.RaiseEvent(this, _webClient.GetEventArgs());
					_started = true;
				}
			
				
				float progress = _webClient._www.progress;

				// Measured before _progressTime is refreshed below, so it is the time since the
				// previous change. Example: with a timeout of 10 and progress stuck since 3.0s,
				// stale is 10.5 at 13.5s and the request times out.
				float stale = Time.time - _progressTime;
				
                // Example: progress 0.4 after 12.341s with stale 1 gives "Web(40%): 12.34s"
                // followed by the URL; the stale note is added only past 2 seconds.
                GameObject.Name = string.Format("Web({2}%): {1}s{3} {0}", _www.url, Mathf.Round((Time.time-_startTime)*100)/100, Mathf.Round(progress*100), stale > 2 ? " stale "+stale+"s" : string.Empty);
				
				if (progress != _lastProgress)
				{
					_progressTime = Time.time;
					_lastProgress = progress;
				}
				
				// The stall test runs before IsDone, so a request that finishes in a frame where
				// stale already exceeds the timeout is reported as timed out.
				if (stale > _webClient._timeout)
				{
					TimeoutRequest();
				}
				else if (_webClient.IsDone)
				{
					FinishRequest();
				}
			}
			
			private void TimeoutRequest()
			{
				GameObject.Name = "Web (stalled): "+_www.url;
				
				_webClient._error = "The request timed out after " + _webClient._timeout + " seconds";
                
				// Stops Update; only Cleanup entering cleanup mode turns it back on.
				Enabled = false;
				
				_webClient.OnFailure.RaiseEvent(this, _webClient.GetEventArgs());

				if (!_webClient._tcs.Task.IsCompleted)
				{
					_webClient._tcs.SetResult(_webClient);
				}
				
			}

			void FinishRequest()
			{
				GameObject.Name = "Web (finished): "+_www.url;
				
				Enabled = false;
				
			    if (!string.IsNullOrEmpty(_webClient.Error))
			    {
			        _webClient.OnFailure.RaiseEvent(this, _webClient.GetEventArgs());
			    }
			    else
			    {
			        _webClient.OnSuccess.RaiseEvent(this, _webClient.GetEventArgs());
			    }

				if (!_webClient._tcs.Task.IsCompleted)
				{
					_webClient._tcs.SetResult(_webClient);
				}
		    
				if (_webClient._selfCleanup)
				{
					// Only self-cleaning clients destroy their object here, with a delay argument
					// of 5.
					GameObject.Destroy(5);
				}
			}
			
			public void Cleanup()
			{
				// A finished WWW is disposed at once; an unfinished one is left running and
				// disposed by CleanupUpdate when it completes.
				if (_www.isDone)
				{
					DisposeWWW();

					Dispose();
				}
				else
				{
					EnterCleanupMode();
				}
			}
			
			protected void EnterCleanupMode()
			{
				Enabled = true;
				_cleanupMode = true;
                GameObject.Name = "Web (anti-hang): "+_www.url;

			}

			protected void CleanupUpdate()
			{
                GameObject.Name = string.Format("Web (anti-hang): {0}s {1}", Mathf.Round((Time.time - _startTime)*100)/100, _www.url);
					
				if (!_www.isDone)
				{
					return;
				}
				
				DisposeWWW();

				Dispose();
			}
			
			public override void Dispose()
			{
				if (_disposed)
				{
					return;
				}
				
				_disposed = true;
				// Its object goes at the end of the frame; until then the poller must not update,
				// for the client it polls has let go of its request.
				Enabled = false;
				GameObject.Destroy(0f);
				base.Dispose();
			}

			private void DisposeWWW()
			{
				if (!_calledDispose)
				{
					_calledDispose = true;
					_www.Dispose();
				}
			}
		}
	}


}
