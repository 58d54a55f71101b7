/*
 * Splits the registered pages by key prefix into four tests, each running OpenAll for its group.
 * OpenAll navigates to each page from the language page, checks the page type, its view model and
 * new loop errors, and goes back. Faults are collected per page and reported in one assertion at
 * the end, so one broken page does not hide the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelveVel.Models;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;
using Nav = Prism.Navigation.Xaml.Navigation;

namespace BelveVel.Tests
{
    // Opens each page that App registers through the app's Prism navigation, pushed over the language page and popped back.
    public class PagesTests : PhoneTest
    {
        /// <summary>
        /// Key prefixes of the flavours; RootPagesOpen takes every key with none of them,
        /// NavigationPage excepted.
        /// </summary>
        static readonly string[] Flavours = { "IDR", "VND", "PHP" };
        /// <summary>
        /// Pages accepted when no view model is registered or found by the naming rule in OpenAll.
        /// </summary>
        static readonly string[] NoViewModel = { "IDRMain2Page", "IDRUpdateUserPage", "VNDUpdateUserPage", "PHPUpdateUserPage" };

        [Fact] public void RootPagesOpen() => OpenAll(k => k != "NavigationPage" && !Flavours.Any(k.StartsWith));
        [Fact] public void IndonesiaPagesOpen() => OpenAll(k => k.StartsWith("IDR"));
        [Fact] public void VietnamPagesOpen() => OpenAll(k => k.StartsWith("VND"));
        [Fact] public void PhilippinesPagesOpen() => OpenAll(k => k.StartsWith("PHP"));

        /// <summary>
        /// The page on top, unwrapped to its current page when the top is a NavigationPage.
        /// </summary>
        static Page Top() => PageUtilities.Top() is NavigationPage n ? n.CurrentPage : PageUtilities.Top();

        // Lets the page's own work end: the loading dialog gone and each alert answered.
        static void Quiet(AndroidHost.Host host)
        {
            // Stops after five alerts; each round waits until loading ends or an alert opens, and
            // answers an open alert with its last button.
            for (var i = 0; i < 5 && host.WaitFor(() => host.Loading() == null || host.OpenAlert != null) && host.OpenAlert != null; i++)
                host.Answer(host.OpenAlert.Buttons.Last());
        }

        void OpenAll(Func<string, bool> group)
        {
            var host = Start();
            Assert.True(host.WaitFor("(LangPage)"), host.Screen());
            var pages = PageNavigationRegistry.Registrations.Where(r => group(r.Key)).ToList();
            var faults = new List<string>();
            Assert.NotEmpty(pages);
            foreach (var (key, type, registeredVm) in pages)
            {
                // Errors already on the loop are counted first so that only errors raised while
                // this page opens count as its fault.
                var errors = host.Loop.Errors.Count;
                var root = host.CurrentPage;
                Page shown = null;
                object bound = null;
                // Order and DisplayMessage are set on the app's loop before each navigation, so no
                // page opens with what the previous one left; the continuation, run synchronously,
                // records the top page and its binding context as navigation completes.
                var result = host.Loop.Invoke(() =>
                {
                    AppData.Order = new Order();
                    AppData.DisplayMessage = new DisplayMessage { Title = key, Content = key, Url = Server.BaseUrl };
                    return Nav.GetNavigationService(root).NavigateAsync(key)
                        .ContinueWith(t => { shown = Top(); bound = shown?.BindingContext; return t.Result; }, TaskContinuationOptions.ExecuteSynchronously);
                });
                Quiet(host);
                // Without a registered view model the naming rule gives the type: a view
                // X.Views.FooPage expects X.ViewModels.FooPageViewModel.
                var vm = registeredVm ?? type.Assembly.GetType(type.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
                // Checks run in order and only the first failing one is reported, e.g. a page of
                // the wrong type is never checked for its view model.
                var fault = !result.IsCompleted ? "navigation did not finish"
                    : !result.Result.Success ? "failed: " + result.Result.Exception
                    : shown?.GetType() != type ? "on screen: " + shown?.GetType()
                    : vm == null ? (NoViewModel.Contains(key) ? null : "no view model")
                    : bound?.GetType() != vm ? "bound to " + bound?.GetType()
                    : host.Loop.Errors.Count > errors ? "threw: " + host.Loop.Errors.Last() : null;
                if (fault != null) faults.Add($"{key}: {fault}");
                // Goes back only if the opened page is still on top; a page that moved on by
                // itself is caught by the check below.
                if (shown != null && shown != root && host.Loop.Invoke(Top) == shown) host.Loop.Invoke(() => Nav.GetNavigationService(shown).GoBackAsync());
                Quiet(host);
                // Every page must end on the language page, since the next page is opened from it.
                if (!(host.CurrentPage is Views.LangPage)) faults.Add($"{key}: not back on the language page:\n{host.Screen()}");
            }
            Assert.True(faults.Count == 0, string.Join("\n", faults));
        }
    }
}
