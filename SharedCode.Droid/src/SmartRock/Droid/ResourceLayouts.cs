using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace SmartRock.Droid
{
    /// <summary>
    /// The layouts the app inflates (res/layout on a device), as blank placeholders: the views
    /// that the code looks up by id and nothing else. They are handed to the host's layout
    /// inflater when the assembly loads, as the packaged resources are there when an app starts.
    /// </summary>
    static class ResourceLayouts
    {
        [ModuleInitializer]
        internal static void Register()
        {
            // fragment_image_header: title, header image, message.
            LayoutInflater.Register(Resource.Layout.fragment_image_header, context =>
                Vertical(context,
                    new TextView(context) { Id = Resource.Id.txtAlertTitle },
                    new ImageView(context) { Id = Resource.Id.alertImage },
                    new TextView(context) { Id = Resource.Id.alertmessage }));

            // fragment_bluetooth: image, message.
            LayoutInflater.Register(Resource.Layout.fragment_bluetooth, context =>
                Vertical(context,
                    new ImageView(context) { Id = Resource.Id.alertImage },
                    new TextView(context) { Id = Resource.Id.alertmessage }));
        }

        static View Vertical(Context context, params View[] children)
        {
            var layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
            foreach (var child in children)
            {
                layout.AddView(child);
            }
            return layout;
        }
    }
}
