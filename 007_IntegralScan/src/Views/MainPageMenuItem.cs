using System;
using Xamarin.Forms;

namespace IntegralScan.Views
{
    /// <summary>
    /// One entry of the flyout menu; TargetType is the page MainPage opens for it.
    /// </summary>
    public class MainPageMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public Type TargetType { get; set; }
        public ImageSource Icon { get; set; }
    }
}
