/*
 * Keeps the selected producer and the selected plant UUIDs in local storage and applies the
 * producer's style as the app theme. The producer is loaded lazily from the database by its stored
 * UUID and watched for Logo changes. A Logo change refreshes the splash-screen logo bytes, syncing
 * that producer from the cloud when it holds no logo.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DAL.APICloudServices;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Extentions;
using Realms;

namespace Core.UI.Utility
{
	public static class SelectedProducerManager
	{
		/// <summary>
		/// Keys into LocalStorage; each write is followed by Commit.
		/// </summary>
		private const string KeySelectedProducerUUID = "Core.UI.Utility.ThemeManager.SelectedProducerUUID";
		private const string KeySelectedPlantUUIDList = "Core.UI.Utility.ThemeManager.KeySelectedPlantUUIDList";

		public static void Init()
		{
			ApplyTheme();
		}

		private static void ApplyTheme()
		{
			ThemeManager.Current.Css = SelectedProducer?.Style;
			ThemeManager.ApplyTheme();
		}

		private static string SelectedProducerUUID
		{
			get => LocalStorage.GetString(KeySelectedProducerUUID);
			set
			{
				LocalStorage.Save(KeySelectedProducerUUID, value);
				LocalStorage.Commit();
			}
		}

		private static HashSet<string> _selectedPlantUUIDList;

		/// <summary>
		/// The getter returns the cached set when it has items. Otherwise it builds a new set from
		/// the stored comma-joined text, or returns null when nothing is stored. The setter joins
		/// the items with commas, so {"a","b"} becomes "a,b", and stores null for a null or empty
		/// set.
		/// </summary>
		public static HashSet<string> SelectedPlantUUIDList
		{
			get
			{
				if (_selectedPlantUUIDList != null && _selectedPlantUUIDList.Count > 0)
					return _selectedPlantUUIDList;

				var stored = LocalStorage.GetString(KeySelectedPlantUUIDList);
				if (string.IsNullOrEmpty(stored))
					return null;

				return new HashSet<string>(stored.ToStringList(null));
			}
			set
			{
				string joined = null;
				if (value != null && value.Count > 0)
				{
					joined = value.ToArray()?.Join(",");
				}

				LocalStorage.Save(KeySelectedPlantUUIDList, joined);
				LocalStorage.Commit();
			}
		}
		
		static void OnProducerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if ("Logo".Equals(e.PropertyName))
			{
				UpdateLogoAsync();
			}
		}
		
		private static Producer _selectedProducer;

		/// <summary>
		/// On first use the getter loads the producer by its stored UUID and hooks its property
		/// changes; it returns null while no UUID is stored or no producer matches.
		/// </summary>
		public static Producer SelectedProducer
		{
			get
			{
				if (_selectedProducer != null)
					return _selectedProducer;

				if (string.IsNullOrEmpty(SelectedProducerUUID))
					return null;

				_selectedProducer = new DALServiceManager("Production").GetProducerByUUID(SelectedProducerUUID);
				if (_selectedProducer == null)
					return null;

				_selectedProducer.PropertyChanged += OnProducerPropertyChanged;
				return _selectedProducer;
			}
			set
			{
				// Does nothing when the same instance, or a producer with the same UUID, is
				// already selected.
				if (ReferenceEquals(_selectedProducer, value) || _selectedProducer != null && _selectedProducer.UUID.Equals(value?.UUID))
					return;

				_selectedProducer = value;
				
				if (_selectedProducer != null)
				{
					// Removing the handler first keeps it from being added twice to the same
					// producer.
					_selectedProducer.PropertyChanged -= OnProducerPropertyChanged;
					_selectedProducer.PropertyChanged += OnProducerPropertyChanged;
				}

				SelectedProducerUUID = value?.UUID;
				// Setting null clears the stored UUID and the theme CSS.
				ThemeManager.Current.Css = SelectedProducer?.Style;
				ThemeManager.ApplyTheme();
			}
		}

		public static bool IsProducerSelected
		{
			get
			{
				return !string.IsNullOrEmpty(SelectedProducerUUID);
			}
		}

        /// <summary>
        /// Declared async void, so callers cannot await it. Uses the given producer, else the
        /// selected one; if that producer has no logo bytes, it syncs just that producer from the
        /// cloud and reads the logo again.
        /// </summary>
        public static async void UpdateLogoAsync(Producer producer = null)
        {
	        if (producer == null && SelectedProducer == null)
		        return;

	        if (producer != null)
	        {
		        GlobalValues.SplashScreenLogoBytes = producer.Logo?.ToImageBytes();

		        if (GlobalValues.SplashScreenLogoBytes == null)
		        {
			        await SyncCloudTaskManager.SyncProducers(false, producer, CloudServiceManager.SyncProducerScope.One);
		        }
		        
		        GlobalValues.SplashScreenLogoBytes = producer.Logo?.ToImageBytes();
	        }
	        else if (SelectedProducer != null)
	        {
		        GlobalValues.SplashScreenLogoBytes = SelectedProducer.Logo?.ToImageBytes();

		        if (GlobalValues.SplashScreenLogoBytes == null)
		        {
			        await SyncCloudTaskManager.SyncProducers(false, SelectedProducer, CloudServiceManager.SyncProducerScope.One);
		        }
		        
		        GlobalValues.SplashScreenLogoBytes = SelectedProducer.Logo?.ToImageBytes();
	        }
        }
	}
}
