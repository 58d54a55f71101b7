using Badge.Plugin;
using Prism.Events;
using BelveVel.services.@interface;
using BelveVel.services.impl;
using BelveVel.Utils;
using BelveVel.ViewModels.New;
using BelveVel.ViewModels.New.vietnam;
using BelveVel.Views.App;
using BelveVel.Views.App.M2;
using BelveVel.Views.Base;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderListPage : ContentPage
    {
    }
}
