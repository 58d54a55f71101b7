/*
 * Loads the recipient page layout from XAML and adds no behaviour of its own.
 */
using System.ComponentModel;
using BelveVel.Models;
using BelveVel.ViewModels.New.Vietnam;
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
    [DesignTimeVisible(false)]
    public partial class RecipientPage : ContentPage
    {
        public RecipientPage()
        {
            InitializeComponent();
        }
    }
}
