/*
 * Signature page for a registration step: once its view model is bound, the page gives it a
 * delegate that renders the signature pad as PNG bytes on demand, plus the page's scroll view.
 */
using BelveVel.Service;
using BelveVel.ViewModels;
using BelveVel.ViewModels.New.Philippines;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Register2Page : ContentPage
	{
		public Register2Page()
		{
			Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PHPRegister2Page Start");
			InitializeComponent();

		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var viewModel = (Register2PageViewModel)BindingContext;
			// Binding can be cleared to null; then there is nothing to wire up.
			if (viewModel == null)
				return;
			// The view model calls this delegate when it needs the signature, and it yields null
			// if nothing was drawn or rendering threw.
			viewModel.SignatureFromStream = new Func<Task<byte[]>>(async () =>
			{
				try
				{
					if (signatureView.Points.Count() > 0)
					{
						// Renders black strokes of width 1 on a white background.
						var signImageByteArray = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, new SignaturePad.Forms.ImageConstructionSettings
						{
							StrokeColor = Color.Black,
							BackgroundColor = Color.White,
							StrokeWidth
								= 1.0f,
						});

						using (var stream = signImageByteArray)
						{
							return await ImageConverter.ReadFully(stream);
						}
					}
				}
				catch (Exception e)
				{
					var message = e.Message;
				}

				return await Task.Run<byte[]>(() =>
				{
					return (byte[])null;

				});
			});

			// Gives the view model control of the page's scrolling.
			viewModel.scrollView = this.ScrollView1;

		}


	}
}
