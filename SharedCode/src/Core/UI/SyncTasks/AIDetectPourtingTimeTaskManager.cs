/*
 * Asks a cloud service where pouring happened in a sensor's temperature log and offers that point
 * to the user when it disagrees with the stored pouring time. CheckAIPouringTime checks the
 * sensor, settings, permission and data span. It sends a thinned copy of the readings through
 * GetPouringIndex, turns the returned reading index into a UTC seconds timestamp and posts a
 * confirm message. SaveAISuggestion and CancelAISuggestion build the follow-up alerts: one stores
 * the timestamp, the other can mark the sensor so later checks skip it. CancelCheckAIPouringTime
 * stops a run in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Exceptions;
using Core.Utility.Extentions;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;

namespace Core.UI.SyncTasks
{
	public static class AIDetectPourtingTimeTaskManager
	{
		/// <summary>
		/// Replaced by each run that passes the early checks, so CancelCheckAIPouringTime stops
		/// only the most recent run; it is null until the first such run.
		/// </summary>
		private static CancellationTokenSource cancellationTokenSource;

		/// <summary>
		/// Keeps a second cloud request from starting while one is in flight; it is set before the
		/// await and cleared right after it.
		/// </summary>
		private static bool _checking;

		public static void CancelCheckAIPouringTime()
		{
			cancellationTokenSource?.Cancel();
		}

		public static async Task CheckAIPouringTime(string sensorUUID)
		{
			Sensor sensor = _dALServiceManager.GetSensorByUUID(sensorUUID);

			if (sensor == null)
				return;

			if (!AppProperties.Instance().IsAIEnabled)
				return;
			
			var account = Account.Current;
			if (!account.IsAnonymous && !account.EditGranted)
				return;

			if (sensor.IsAIIgnored)
				return;

			cancellationTokenSource = new CancellationTokenSource();
			var cancellationToken = cancellationTokenSource.Token;

			// -- Data Check -- //

			var startAt = sensor.StartTimeAt;
			// A zero start time gives no base for the timestamp computed later, so the check stops
			// here.
			if (startAt == 0)
				return;

			var data = sensor.TemperaturesData;
			if (data == null || !data.Any())
			                return;

			// LogInterval is taken as minutes, so this is the span from first to last reading in
			// seconds, and at least 12 hours is required. Example: at 15 minutes, 49 readings give
			// 48 × 900 = 43200 seconds and pass, while 48 readings fail.
			if ((data.Count - 1) * sensor.LogInterval * 60 < 12 * 60 * 60)
				return;

			if (_checking)
				return;

			_checking = true;

			// Samples about one reading per 30 minutes. An interval over 30 would give a gap of 0,
			// so the gap is kept at 1 or more and every reading is then sent.
			var index = await GetPouringIndex(data, Math.Max(1, 30 / sensor.LogInterval), cancellationToken);
			
			_checking = false;
			// A cancel during the cloud call discards the index even when one came back.
			if (cancellationToken.IsCancellationRequested)
				return;

			// GetPouringIndex returns zero for every no-result case: empty data, an error, a
			// cancel, a no-pouring reply or an unparsable reply.
			if (index == 0)
			{
				return;
			}

			var pouringTimeAt = sensor.PouringTimeAt;
			var interval      = sensor.LogInterval * 60;
			// The index counts readings in the full, unthinned data. Example: start T, a 15 minute
			// interval and index 14 give T + 900 × 14 = T + 12600 seconds.
			var pouringAtAI   = startAt + interval * index;
			
			var diff = pouringAtAI - pouringTimeAt;
			diff = diff < 0 ? -diff : diff;

			// Prompts only when no pouring time is stored or the suggestion lies 3 hours (10800
			// seconds) or more from it in either direction; a stored time 2 hours off is left
			// alone.
			if (pouringTimeAt == 0 || diff >= 3 * 60 * 60)
			{
				if (cancellationToken.IsCancellationRequested)
					return;

                #region ------------- SEND CONFIRMATION MESSAGE

				// Confirming opens the pouring-time selection page with the sensor and the
				// suggested timestamp, while cancelling only logs the choice.
				Xamarin.Forms.MessagingCenter.Send<object, Message>(nameof(AIDetectPourtingTimeTaskManager), "message", new Message
				{
					Type = MessageType.ConfirmCustom,
					Text = string.Format(StringService.GetLocalizedString("ai_template_message_roxi_pouringtime"), DateTimeTool.GetLocalDatetimeFromUTCSeconds(pouringAtAI)),
					OkText = StringService.GetLocalizedString("ai_to_review"),
					CancelText = StringService.GetLocalizedString("all_cancel_capital"),
					ConfirmAction = arg =>
					{
						// Navigate to Pouring Time Selection Page
						ServiceLocator.GetService<Core.Utility.Services.INavigationService>().NavigateAsync("SensorPouringTimeSelectionPage", sensor, pouringAtAI);
						DiagnosticTool.LogEvent(nameof(AIDetectPourtingTimeTaskManager), "SensorData -> Review AI Suggestion", new Dictionary<string, string>
						{
							{"uuid", sensor.UUID},
							{"name", sensor.Name}
						});
					},
	
					CancelAction = arg =>
					{
						DiagnosticTool.LogEvent(nameof(AIDetectPourtingTimeTaskManager), "SensorData -> Ignore AI Suggestion", new Dictionary<string, string>
						{
							{"uuid", sensor.UUID},
							{"name", sensor.Name}
						});
					},
                });

                #endregion
            }
		}

		/// <summary>
		/// Yes-no alert shown when the user backs out of a suggestion. Yes only runs the callback.
		/// No sets IsAIIgnored, so CheckAIPouringTime returns early for this sensor from then on.
		/// The callback runs on both answers.
		/// </summary>
		public static void CancelAISuggestion(Sensor sensor, long pouringAtAI, Action action = null)
		{
			                  
			#region ------------- SEND CONFIRMATION MESSAGE
						
			Xamarin.Forms.MessagingCenter.Send<object, Message>(nameof(AIDetectPourtingTimeTaskManager), "message", new Message
			{
				Type = MessageType.Alert,
				Text = string.Format(StringService.GetLocalizedString("ai_template_message_get_roxi_pouringtime"), sensor.Name),
				OkText = StringService.GetLocalizedString("all_yes"),
				CancelText = StringService.GetLocalizedString("all_no"),
				ConfirmAction = arg =>
				{
					action?.Invoke();
				},

				CancelAction = arg =>
				{
					// The sensor is flagged and saved only when this first Update call returns
					// true.
					if (_dALServiceManager.Update(sensor, false))
					{
						sensor.IsAIIgnored   = true;
						_dALServiceManager.Update(sensor);
					}
					
					action?.Invoke();
				},
			});

			#endregion
		}

		/// <summary>
		/// Alert that confirms storing pouringAtAI as the pouring time; when a time is already set,
		/// the text shows both the old and the new time.
		/// </summary>
		public static void SaveAISuggestion(Sensor sensor, long pouringAtAI, Action action = null)
		{
			var prefix = string.Empty;
			var time   = DateTimeTool.GetLocalDatetimeFromUTCSeconds(pouringAtAI);

			if (sensor.PouringTimeAt != 0)
			{
				prefix = string.Format(StringService.GetLocalizedString("ai_template_message_save_roxi_pouringtime_update"), sensor.Name, sensor.LocalPouringTime, time);
			}
			else
			{
				prefix = string.Format(StringService.GetLocalizedString("ai_template_message_save_roxi_pouringtime"), sensor.Name, time);
			}
			
			#region ------------- SEND CONFIRMATION MESSAGE

			Xamarin.Forms.MessagingCenter.Send<object, Message>(nameof(AIDetectPourtingTimeTaskManager), "message", new Message
			{
				Type = MessageType.Alert,
				Text = prefix,
				ConfirmAction = arg =>
				{
					DiagnosticTool.LogEvent(nameof(AIDetectPourtingTimeTaskManager), "AISuggestionReview -> Accept AI Suggestion", new Dictionary<string, string>
					{
						{"uuid", sensor.UUID},
						{"name", sensor.Name}
					});
					
					// Save Pouring Index
					if (_dALServiceManager.Update(sensor, false))
					{
						sensor.PouringTimeAt = pouringAtAI;
						sensor.EditedAt      = DateTimeTool.GetUTCDateTimeStampInSecond();
						_dALServiceManager.Update(sensor);
					}
					// Sent even when the save is skipped, so listeners of "i_update_data" reload
					// their data.
					Xamarin.Forms.MessagingCenter.Send<object, object>(nameof(AIDetectPourtingTimeTaskManager), "i_update_data", null);

					action?.Invoke();
				},

				CancelAction = arg =>
				{
				}
			});

			#endregion
		}

		/// <summary>
		/// Hook for the cloud call: it takes the thinned readings and a token and returns the raw
		/// reply text. GetPouringIndex fills it with DefaultGetAIIndexFromCloud when it is still
		/// null, so assigning it earlier replaces the request.
		/// </summary>
		public static Func<List<float>, CancellationToken, Task<string>> FuncGetAIIndexFromCloud;
		
		private static Task<string> DefaultGetAIIndexFromCloud(List<float> content, CancellationToken cancellationToken = default )
		{
			return HttpServiceManager.GetStringAsync("https://ai-function.example/api/ai-function", new Dictionary<string, object>
			{
				{"data", content}
			}, cancellationToken);
		}
		
		/// <summary>
		/// Thins the data, asks the cloud for a position in the thinned list and scales that
		/// position back to the full list; 0 means no result.
		/// </summary>
		public static async Task<Int32> GetPouringIndex(IList<float> data, int IntervalGap = 1, CancellationToken cancellationToken = default)
		{
			if (data == null || !data.Any())
				return 0;

			var content = new List<float>();

			var index = 0;
			
			data.ForEach(value =>
			{
				// Keeps readings whose position is a multiple of IntervalGap. Example: a gap of 2
				// over 5 readings keeps positions 0, 2 and 4.
				if (index == 0 || index % IntervalGap == 0)
					content.Add(value);
			
				index++;
			});

			// The cloud call gets the caller's token rather than the one the task manager
			// supplies. The result is typed as object because it can be an IException instead of
			// the reply string.
			object result = await (Task<object>) TaskManager.StartNetworkBackgroundTask(async (token) =>
			{
				if (FuncGetAIIndexFromCloud == null)
				{
					FuncGetAIIndexFromCloud = DefaultGetAIIndexFromCloud;
				}

				return await FuncGetAIIndexFromCloud(content, cancellationToken);
			});
			
			if (cancellationToken.IsCancellationRequested)
				return 0;

			if (result != null)
			{
				if (result is IException)
				{
					// Exception is previewed in TaskManager

					return 0;
				}
				else if (result is string)
				{
					if (((string) result).Equals("10000"))
					{
						// No Pouring Time.
						return 0;
					}

					if (int.TryParse((string) result, out var increment))
					{
						// Maps a thinned position back to the full data. Example: a reply of "7"
						// with a gap of 2 gives reading 14.
						return increment * IntervalGap;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Set by the static initializer, so it exists before any member above uses it.
		/// </summary>
		private static DALServiceManager _dALServiceManager = new DALServiceManager("Production");
	}
}
