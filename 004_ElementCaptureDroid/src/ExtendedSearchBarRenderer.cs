/*
 * Android renderer for the shared ExtendedSearchBar control that tints the native search view with
 * the element's placeholder color. When a new element is attached, and again whenever
 * PlaceholderColor changes, it recolors the magnifier icon found by its platform resource id. On
 * API 21 and later it also sets the view's background tint to the same color. Both handlers repeat
 * the same steps, so a change to one usually needs the same change in the other.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ElementCapture.Controls.ExtendedSearchBar), typeof(ElementCapture.Droid.ExtendedSearchBarRenderer))]

namespace ElementCapture.Droid {
    class ExtendedSearchBarRenderer : SearchBarRenderer {
        public ExtendedSearchBarRenderer(Context context) : base(context) {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e) {
            base.OnElementChanged(e);

            // Control is null until the native view exists, and NewElement is null when the
            // renderer is being detached, so tinting is skipped in both cases.
            if(Control != null && e.NewElement != null) {
                SearchBar searchbar = e.NewElement;
                SearchView searchView = Control;
                // GetIdentifier returns 0 when the resource name is not found, and the check below
                // uses that to leave the icon alone.
                int searchIconId = searchView.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
                if(searchIconId > 0) {
                    ImageView searchIcon = (ImageView)searchView.FindViewById(searchIconId);
                    // SrcIn keeps the icon's shape and alpha but replaces its colors with the
                    // placeholder color.
                    searchIcon.SetColorFilter(searchbar.PlaceholderColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                }
                // BackgroundTintList exists only from API 21, so older devices keep their default
                // background and only the icon is tinted.
                if((int)Android.OS.Build.VERSION.SdkInt >= 21) {
                    searchView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(searchbar.PlaceholderColor.ToAndroid());
                }
            }
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            base.OnElementPropertyChanged(sender, e);
            // Only a PlaceholderColor change triggers a retint; every other property is left to
            // the base renderer.
            if(e.PropertyName == "PlaceholderColor") {
                SearchBar searchbar = (SearchBar)sender;
                SearchView searchView = Control;
                int searchIconId = searchView.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
                if(searchIconId > 0) {
                    ImageView searchIcon = (ImageView)searchView.FindViewById(searchIconId);
                    searchIcon.SetColorFilter(searchbar.PlaceholderColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                }
                if((int)Android.OS.Build.VERSION.SdkInt >= 21) {
                    searchView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(searchbar.PlaceholderColor.ToAndroid());
                }
            }
        }

    }
}
