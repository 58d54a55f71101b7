/*
 * Adds to the partial OrderListPage class, a Xamarin.Forms ContentPage, a constructor that takes
 * an ObservableCollection of QuickCashOrderListResult items.
 */
using System.Collections.ObjectModel;
using Prism.Ioc;
using Syncfusion.Data.Extensions;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.Renderers;
using Syncfusion.Data;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.Licensing;
using Newtonsoft.Json;
using Microsoft.AppCenter.Crashes;
using System.Net.Http.Headers;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syncfusion.XForms.Popup;
using BelveVel.Services;
using Xamanimation;



using Xamarin.Forms.Xaml;

using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations.CoreGraphics;
using FFImageLoading.Forms;
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Svg;
using BelveVel.Helpers;
using System.Xml.Serialization;
using BelveVel.Utils;
using BelveVel.ViewModels;
using Rg.Plugins.Popup.Extensions;
using UXDivers.Grial;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SignaturePad.Forms;
using Acr.UserDialogs;
using Syncfusion.SfChat.XForms;
using Syncfusion.SfTabView.XForms;
using Syncfusion.Linq;
using Microcharts;
using Microcharts.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Unity;
using MetroLog;
using QuprayPH.Models;
using QuprayPH.Services;
using RestSharp;
using RestSharp.Authenticators;
using FFImageLoading.Work;
using static System.Net.Mime.MediaTypeNames;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Microsoft.Azure.Storage.Blob;
using Microsoft.Azure.Storage;
using static BelveVel.Helpers.Constants;
using BelveVel.Models.Philippines;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Philippines
{
    public partial class OrderListPage : ContentPage
    {
        /// <summary>
        /// Constructing the page through this overload runs only the implicit parameterless base
        /// ContentPage constructor, since the body holds no statements.
        /// </summary>
        public OrderListPage(ObservableCollection<QuickCashOrderListResult> oResOrderListResult)
        {

        }
    }
}
