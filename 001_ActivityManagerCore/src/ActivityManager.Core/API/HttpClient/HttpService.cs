/*
 * Sends the app's HTTP calls and uploads queued file attachments. Each request method builds a new
 * client that carries an API key header. For POST it sends the request object itself as a UTF-16
 * JSON body, for GET it calls the request's URL, and it logs and rethrows any failure. Attachments
 * wait in a static in-memory queue. AddToBackgroundAttachmentQueue fills it, or
 * ProcessAttachmentQueue reloads it from a stored list when it is empty. Each item is posted as
 * multipart form data, and successful ones are removed from the stored list. Services and the
 * mapper are resolved from the MvvmCross container on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using ActivityManager.Core.InternalServices.Extensions;
using AnyForms.Data.Models.V3;
using ActivityManager.Core.Models.Attachments;
using AutoMapper;
using Serilog;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.InternalServices.Shared;
using Newtonsoft.Json;
using FenmeDor.Authentication;
using ActivityManager.Core.InternalServices.Helpers;
using Plugin.Connectivity;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Base;

namespace ActivityManager.Core.API.HttpClient
{
	public static class HttpService
	{
		/// <summary>
		/// Used for outgoing bodies. Auto adds a $type entry only where an object's runtime type
		/// differs from its declared type, written with a short assembly name so the server can
		/// rebuild derived request types. Reference loops are dropped instead of throwing.
		/// </summary>
		private static readonly JsonSerializerSettings JsonSettings =
			new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.Auto,
				TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			};

		/// <summary>
		/// Used for reading responses. Type names in the payload are ignored, so the declared
		/// result type alone decides what is built.
		/// </summary>
		private static readonly JsonSerializerSettings ResponseJsonSettings =
			new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.None,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			};

		/// <summary>
		/// Created on first use by either queue method. It is shared by all callers and has no
		/// locking.
		/// </summary>
		private static Queue<PostAttachmentRequest> BackgroundAttachmentQueue;
		/// <summary>
		/// Filled from the IoC container inside ProcessAttachmentQueue. TryResolve leaves it null
		/// if nothing is registered, and the later calls then fail.
		/// </summary>
		private static IFileSystemService _fileSystemService;
		private static ISharedVariables _sharedVariables;
		private static IMapper _mapper;

		/// <summary>
		/// Ignores a null request. It also skips one whose AttachmentId already waits in the queue,
		/// so adding the same attachment twice uploads it once. Nothing awaits inside, so the
		/// returned task is already complete.
		/// </summary>
		public static Task AddToBackgroundAttachmentQueue(PostAttachmentRequest request)
		{
			if (BackgroundAttachmentQueue == null)
				BackgroundAttachmentQueue = new();

			if (request != null && !BackgroundAttachmentQueue.Any(x => x.Attachment.AttachmentId == request.Attachment.AttachmentId))
				BackgroundAttachmentQueue.Enqueue(request);

			return Task.CompletedTask;
		}

		public static int BackgroundQueueCount() => BackgroundAttachmentQueue?.Count ?? 0;

		/// <summary>
		/// Uploads every queued attachment in turn, one second apart, and reports progress as a
		/// whole-number percentage.
		/// </summary>
		public static async Task ProcessAttachmentQueue(IProgress<double> progress = null)
		{
			if (_fileSystemService == null)
				Mvx.IoCProvider.TryResolve(out _fileSystemService);

			if (_sharedVariables == null)
				Mvx.IoCProvider.TryResolve(out _sharedVariables);

			if (BackgroundAttachmentQueue == null)
				BackgroundAttachmentQueue = new Queue<PostAttachmentRequest>();

			//If there is nothing to process, pull off the file but don't delete it until after
			int totalCount = 0;
			int totalCompleted = 0;

			// The stored list is read only when the in-memory queue is empty. Otherwise totalCount
			// is just the number already queued, and the file is not read.
			if (BackgroundAttachmentQueue.Count == 0)
			{
				try
				{
					var files = await _fileSystemService.RetrieveObject<List<PostAttachmentRequest>>("BackgroundFiles");
					if (files != null)
					{
						totalCount = files.Count;
						foreach (var file in files) BackgroundAttachmentQueue.Enqueue(file);
					}
				}
				catch (Exception e)
				{
					// A read failure leaves the queue empty, so the loop below does nothing and
					// the method ends quietly.
					Log.Error("Cannot open BackgroundUploadFile: {0}", e.Message);
					//Nothing in the queue
				}
			}
			else
				totalCount = BackgroundAttachmentQueue.Count;

			//Something to process
			totalCompleted = 1;
			// Each item is dequeued before it is sent, so a failed upload is not retried in this
			// run. It stays in the stored list and is loaded again the next time this method
			// starts with an empty queue.
			while (BackgroundAttachmentQueue.Count > 0)
			{
				var request = BackgroundAttachmentQueue.Dequeue();

				await Task.Delay(1000);

				try
				{
					//Send Attachment
					var sent = await ExecuteAttachmentRequest(request);
					// Only a success status counts as sent. A failure status is logged and the
					// item is left in the stored list.
					if (sent.IsSuccessStatusCode)
					{
						//Update attachment information
						await _sharedVariables.PushedAttachmentToServer(request.Attachment);

						Log.Information("{0} was sent to the server successfully", request.Attachment.FileName);
					}
					else
					{
						Log.Warning("{0} failed to sent to the server", request.Attachment.FileName);
					}

					//Report Progress
					int percentageComplete = Convert.ToInt32((Convert.ToDouble(totalCompleted) / totalCount) * 100);
					Log.Information("{0}% complete. Transferred {1}/{2}", percentageComplete, totalCompleted, totalCount);
					progress?.Report(percentageComplete);

					totalCompleted++;

					//Remove from Attachment list
					var newJsonFiles = (await _fileSystemService.ReadFileJson<IEnumerable<IHTTPAttachmentRequest>>("BackgroundFiles", new[] { "System" })).ToList();
					// Entries are matched by FileName, not AttachmentId, so every stored entry
					// sharing that file name is removed together.
					if (sent.IsSuccessStatusCode && newJsonFiles.Any(x => x.Attachment.FileName == request.Attachment.FileName))
					{

						newJsonFiles.RemoveAll(x => x.Attachment.FileName == request.Attachment.FileName);
						Log.Information("{0} was removed from file successfully", request.Attachment.FileName);

						//Update file
						await _fileSystemService.WriteFileJson<IEnumerable<IHTTPAttachmentRequest>>(newJsonFiles, "BackgroundFiles", new[] { "System" });
					}
				}
				catch (ObjectDisposedException e)
				{
					Log.Error("Uploading failed due to Object Disposed");
				}
				catch (Exception e)
				{
					Log.Error("Uploading failed due to: {0}", e.Message);
				}
			}

			await Task.CompletedTask;
		}

		/// <summary>
		/// Online only when the device reports a connection, the debug toggle is on and a remote
		/// host answers within 20 seconds. The remote check is skipped when either of the first two
		/// is false.
		/// </summary>
		public static async Task<bool> IsConnected()
		{
			//Variables
			bool connected = CrossConnectivity.Current.IsConnected && ApplicationSettings.DebugOnlineToggle;

			//Check if the device is connected
			if (connected)
			{
				//Check if the device is connected to the internet
				connected = await CrossConnectivity.Current.IsRemoteReachable("https://www.vendor.example", TimeSpan.FromSeconds(20));
			}

			return connected; //Return Status Back to the Caller
		}

		/// <summary>
		/// Deserializes the response as MapFrom and converts it to MapTo with AutoMapper. It
		/// returns default(MapTo) when the body deserializes to null.
		/// </summary>
		public static async Task<MapTo> ExecuteRequestMapped<O, MapFrom, MapTo>(O request)
			where O : IHTTPRequest
		{
			if (_mapper == null)
				Mvx.IoCProvider.TryResolve<IMapper>(out _mapper);

			using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
			try
			{
				//Add custom authentication header for SSO
				using var client = GetCustomClient();

				if (request.AuthenticationHeaderValue != null)
					client.DefaultRequestHeaders.Authorization = request.AuthenticationHeaderValue;

				HttpResponseMessage response = null;

				// The request type is compared without regard to case, so "post" or "POST" both
				// choose this branch. Any other verb throws below.
				if (request.Type.Equals(HttpMethod.Post.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					StringContent content = new StringContent(JsonConvert.SerializeObject(request, JsonSettings), Encoding.Unicode, "application/json");
					response = await client.PostAsync(request.Url, content, cts.Token);
				}
				else if (request.Type.Equals(HttpMethod.Get.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					//Read data in stream
					using (var stream = await client.GetStreamAsync(request.Url))
					using (var streamReader = new StreamReader(stream, Encoding.Unicode))
					using (var reader = new JsonTextReader(streamReader))
					{
						var serializer = new JsonSerializer();
						var result = serializer.Deserialize<MapFrom>(reader);
						if (result != null)
						{
							Log.Verbose("Completed request for {0}", request.Url);
							return _mapper.Map<MapFrom, MapTo>(result);
						}
						else Log.Information("{0} returned null!", typeof(MapFrom));
					}
				}
				else
				{
					throw new InvalidOperationException("Unhandled request type: " + request.Type);
				}


				// Only the POST branch leaves a response here, because the GET branch has already
				// returned or logged its null result.
				if (response != null)
				{
					var result = await response.Content.ReadAsJsonAsync<MapFrom>();

					if (result != null)
					{
						Log.Verbose("Completed request for {0}", request.Url);
						response.Dispose();
						return _mapper.Map<MapFrom, MapTo>(result);
					}
					else
					{
						Log.Information("{0} returned null!", typeof(MapFrom));
					}
				}
			}
			catch (SEHException e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
			catch (TaskCanceledException e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
			return default(MapTo);
		}

		/// <summary>
		/// Sends the request and deserializes the body as T whatever the status code. The timeout
		/// is in seconds, but the client's own two-minute limit still applies, so a timeout of 300
		/// still fails after two minutes.
		/// </summary>
		public static async Task<T> ExecuteRequest<O, T>(O request, int timeout = 120)
			where O : IHTTPRequest
		{
			using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout));
			try
			{
				//Add custom authentication header for SSO
				using var client = GetCustomClient();

				if (request.AuthenticationHeaderValue != null)
					client.DefaultRequestHeaders.Authorization = request.AuthenticationHeaderValue;

				if (request.Type.Equals(HttpMethod.Post.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					using var response = await client.PostAsync(request.Url, new StringContent(JsonConvert.SerializeObject(request, JsonSettings), Encoding.Unicode, "application/json"), cts.Token);
					var result = await response.Content.ReadAsStringAsync();

					var responseObject = JsonConvert.DeserializeObject<T>(result, ResponseJsonSettings);
					Log.Verbose("Completed request for {0}", request.Url);
					return responseObject;
				}
				else if (request.Type.Equals(HttpMethod.Get.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					using var response = await client.GetAsync(request.Url, cts.Token);
					var result = await response.Content.ReadAsStringAsync();

					var responseObject = JsonConvert.DeserializeObject<T>(result, ResponseJsonSettings);
					Log.Verbose("Completed request for {0}", request.Url);
					return responseObject;
				}
				else
				{
					throw new InvalidOperationException("Unhandled request type: " + request.Type);
				}
			}
			catch (SEHException e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
			catch (TaskCanceledException e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
			catch (JsonSerializationException)
			{
				Log.Error("{0} failed to deserialise it's data", request.Url);
				throw; //Rethrow it up to the caller
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
		}

		/// <summary>
		/// Returns the raw response without disposing it, so the caller owns it and must check the
		/// status and dispose it.
		/// </summary>
		public static async Task<HttpResponseMessage> ExecuteRequest<O>(O request, int timeout = 120)
			where O : IHTTPRequest
		{
			using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout));
			try
			{
				//Add custom authentication header for SSO
				using var client = GetCustomClient();

				if (request.AuthenticationHeaderValue != null)
					client.DefaultRequestHeaders.Authorization = request.AuthenticationHeaderValue;

				if (request.Type.Equals(HttpMethod.Post.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					var result = await client.PostAsync(request.Url, new StringContent(JsonConvert.SerializeObject(request, JsonSettings), Encoding.Unicode, "application/json"), cts.Token);
					Log.Verbose("Completed request for {0}", request.Url);
					return result;
				}
				else if (request.Type.Equals(HttpMethod.Get.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					var result = await client.GetAsync(request.Url, cts.Token);
					Log.Verbose("Completed request for {0}", request.Url);
					return result;
				}
				else
				{
					throw new InvalidOperationException("Unhandled request type: " + request.Type);
				}
			}
			catch (TaskCanceledException e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
		}

		/// <summary>
		/// Loads the whole file at FilePath into memory, then posts it as a single part named
		/// "file". The part's file name is a new GUID, and the same GUID is used in the multipart
		/// boundary. Only POST is accepted, and a missing file throws and is rethrown after
		/// logging.
		/// </summary>
		public static async Task<HttpResponseMessage> ExecuteAttachmentRequest<O>(O request)
			where O : IHTTPAttachmentRequest
		{
			//Add custom authentication header for SSO
			using var client = GetCustomClient();
			if (request.AuthenticationHeaderValue != null)
				client.DefaultRequestHeaders.Authorization = request.AuthenticationHeaderValue;

			var cts = new CancellationTokenSource(TimeSpan.FromSeconds(120)); //Timeout of 120 seconds (2 minutes)
			try
			{
				string guid = Guid.NewGuid().ToString();
				using (var reader = File.OpenRead(request.FilePath))
				{
					using (var memoryStream = new MemoryStream())
					{
						reader.CopyTo(memoryStream);
						// The copy leaves the position at the end, so it is reset to zero or the
						// uploaded part would be empty.
						memoryStream.Position = 0;

						using (var content =
							new MultipartFormDataContent($"Upload----{guid}"))
						{
							content.Add(new StreamContent(memoryStream), "file", guid);

							if (request.Type.Equals(HttpMethod.Post.ToString(), StringComparison.OrdinalIgnoreCase))
							{
								var result = await client.PostAsync(request.Url, content, cts.Token);
								Log.Verbose("Completed file request for {0}", request.Url);

								return result;
							}
							else
							{
								throw new InvalidOperationException("Unhandled request type: " + request.Type);
							}
						}
					}
				}
			}
			catch (TaskCanceledException e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
			catch (Exception e)
			{
				Log.Error(e, e.Message);
				throw; //Rethrow it up to the caller
			}
		}

		/// <summary>
		/// Each call builds a new client with a two-minute timeout and the API key header. Callers
		/// dispose it after each request.
		/// </summary>
		private static System.Net.Http.HttpClient GetCustomClient()
		{
			return new System.Net.Http.HttpClient
			{
				Timeout = TimeSpan.FromMinutes(2),
				DefaultRequestHeaders =
				{
					{ "BranolinAPIKey", EncryptionService.GetKey() }
				}
			};
		}

		/// <summary>
		/// The callback passes a certificate only when the platform reports no SSL policy errors.
		/// </summary>
		public static HttpClientHandler GetInsecureHandler()
		{
			HttpClientHandler handler = new()
			{
				ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => { return errors == System.Net.Security.SslPolicyErrors.None; }
			};
			return handler;
		}
	}
}
