using Core.Utility.Custom;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ViewSensorData.ViewModels
{
    /// <summary>
    /// Clase que se usara para colocar las propiedades de la vista.
    /// </summary>
    public class SensorDataPhotoPresenter : ObservableObject, ISensorDataPresenter
    {
        #region field

        /// <summary>
        /// Lets the view hide the photo without clearing ImageIcon, so showing it again needs no
        /// reload.
        /// </summary>
        private bool _isVisibleImage;
        private ImageSource _imageIcon;
        private Command _photoAction;

        #endregion

        #region getter/setter
        /// <summary>
        /// Propiedad booleana que indica si la visibilidad de image.
        /// </summary>
        public bool IsVisibleImage 
        { 
            get => _isVisibleImage;
            set => SetProperty(ref _isVisibleImage, value);
        }
        
        /// <summary>
        /// ImageSource para almacenar la imagen.
        /// </summary>
        public ImageSource ImageIcon 
        {
            get => _imageIcon;
            // Assigns and notifies on every set, even with the same instance. Reassigning the
            // current source still makes the bound image read it again.
            set
            {
                _imageIcon = value;
                OnPropertyChanged(nameof(ImageIcon));
            }
        }
        
        /// <summary>
        /// Command para acción.
        /// </summary>
        public Command PhotoAction 
        {
            get => _photoAction;
            set => SetProperty(ref _photoAction, value);
        }

        #endregion
    }
}
