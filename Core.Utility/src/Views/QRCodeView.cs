/*
 * A content view that relays scan start and stop requests as events and passes scanned text to a
 * bindable command. StartScanning and StopScanning raise StartScan and StopScan for whatever
 * subscribes, and Scanned forwards each result to Command.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
namespace Core.Utility.Views
{
	public class QRCodeView: ContentView
    {
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// This property binds two-way by default.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(QRCodeView), null, BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object), typeof(QRCodeView), null, BindingMode.TwoWay);

        public QRCodeView() : base()
        {
            
        }
        public event EventHandler StartScan;
        public event EventHandler StopScan;

        public void StartScanning(System.EventArgs e)
        {
            // With no subscribers, this call does nothing.
            StartScan?.Invoke(this, e);
        }
        public void StopScanning(System.EventArgs e)
        {
            StopScan?.Invoke(this, e);
        }
        /// <summary>
        /// The scanned text itself is the command argument, and CommandParameter is not used;
        /// nothing happens when no command is bound.
        /// </summary>
        public void Scanned(string text)
        {
            if (Command != null)
            {
                Command.Execute(text);
            }
        }
    }
}
