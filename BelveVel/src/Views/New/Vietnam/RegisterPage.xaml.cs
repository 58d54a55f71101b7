/*
 * Registration page that, when its binding context is a RegisterPageViewModel, gives that view
 * model a callback rendering the signature pad as black-on-white PNG bytes, plus a reference to
 * the page's scroll view.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
	public partial class RegisterPage : ContentPage
	{
		public RegisterPage()
		{
			Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VNDRegisterPage Start");
			InitializeComponent();
		}


		/// <summary>
		/// Runs on each binding context change, so every newly assigned view model is wired to this
		/// page's controls.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			var vm = BindingContext as BelveVel.ViewModels.New.Vietnam.RegisterPageViewModel;
			if (vm == null)
				return;
			vm.SignatureFromStream = async () =>
			{
				try
				{
					// With no points drawn, or if rendering throws, control reaches the final
					// return and the callback yields null.
					if (signatureView.Points.Count() > 0)
					{
						var config = new SignaturePad.Forms.ImageConstructionSettings()
						{
							StrokeColor = Color.Black,
							BackgroundColor = Color.White,
							StrokeWidth = 1,

						};

						using (var stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, config))
						{
							return await BelveVel.Service.ImageConverter.ReadFully(stream);
						}
					}
				}
				catch (Exception has)
				{
					var msg = has.Message;
				}

				return await System.Threading.Tasks.Task.Run(() => { return (byte[])null; });
			};

			vm.scrollView = ScrollView1;
		}

	}
}
