/*
 * Shows a caller-supplied ContentView centred over a half-transparent black overlay, using the
 * Syncfusion PopupLayout that must be the host page's Content. The constructor only stores the
 * page, the view and the dialog height. All sizing happens each time the Show setter receives
 * true: it measures the page, builds the overlay and hands it to ShowPopup.
 * GetContentInAbsoluteLayout positions the view from the page-size fields the setter has just
 * written, so it depends on running after that measurement.
 */
using System;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;
using PopupLayout = Syncfusion.SfPopupLayout.XForms.PopupLayout;

namespace Core.Utility.Popup
{
    public class PopupDialog
    {
        ContentPage _hostPage;
        ContentView _dialogContentView;
        double height;
        double pageWidth;
        double hostPageWidth;
        double hostPageHeight;
        double contentviewwidth;
        double contentviewheight;

        /// <summary>
        /// hostPage must be a ContentPage or the cast throws InvalidCastException; the third
        /// argument becomes the dialog's fixed height and is reused on every show.
        /// </summary>
        public PopupDialog(Page hostPage, ContentView dialogContentView, double contentviewheight)
        {
            _hostPage = (ContentPage)hostPage;
            _dialogContentView = dialogContentView;
            height = contentviewheight;
        }

        bool _show;
        public bool Show
        {
            get 
            {
                return _show;
            }
            set 
            {
                _show = value;

                // The page's Content has to be a PopupLayout: the as cast gives null for anything
                // else, and the next member access then throws.
                var layout = _hostPage.Content as PopupLayout;

                if (_show)
                {
                    // While a popup is already open, setting Show to true closes it instead of
                    // opening another, and _show stays true.
                    if (layout.IsPopupActive)
                    {
                        layout.DismissPopup();
                    }
                    else
                    {
                        // Xamarin.Forms reports Width and Height as -1 until the page has been
                        // laid out, so the screen size from DeviceManager stands in until then.
                        if (_hostPage.Width.Equals(-1))
                        {
                            hostPageWidth = DeviceManager.ScreenSize.Width;
                            contentviewwidth = hostPageWidth * 0.8;
                        }
                        else
                        {
                            hostPageWidth = _hostPage.Width;
                            contentviewwidth = hostPageWidth * 0.8;
                        }

                        if (_hostPage.Height.Equals(-1))
                        {
                            hostPageHeight = DeviceManager.ScreenSize.Height;
                            contentviewheight = hostPageHeight + 100;
                        }
                        else
                        {
                            hostPageHeight = _hostPage.Height;
                            contentviewheight = hostPageHeight + 100;
                        }

                        // Example: a 400 by 800 page gives an overlay 400 wide and 850 tall; the
                        // dialog is 320 wide (80 percent) at whatever height the constructor
                        // received.
                        ContentView contentView = new ContentView()
                        {
                            BackgroundColor=new Color(0,0,0,.5),
                            HeightRequest = hostPageHeight + 50,
                            WidthRequest = hostPageWidth,
                            Content = GetContentInAbsoluteLayout(_dialogContentView, contentviewwidth, height)
                        };

                        layout.ShowPopup(contentView);
                    }
                }
                else
                {
                    layout.DismissPopup();
                }
            }
        }

        public AbsoluteLayout GetContentInAbsoluteLayout(ContentView centerContent, double width, double heigth)
        {
            AbsoluteLayout absLayout = new AbsoluteLayout();
 
            // x centres the 80 percent width across the page and y centres the given height, e.g.
            // (400 - 320) / 2 = 40 and, for a height of 300, (800 - 300) / 2 = 250.
            AbsoluteLayout.SetLayoutBounds(centerContent, new Rectangle((hostPageWidth - (hostPageWidth * 0.8)) / 2, (hostPageHeight - (heigth)) / 2, width, heigth));
            absLayout.Children.Add(centerContent);
    
            return absLayout;
        }
    }
}
