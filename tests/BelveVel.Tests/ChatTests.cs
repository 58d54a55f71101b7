/*
 * Drives the app's customer-service screens against the stub server and checks both what the phone
 * shows and what the server's chat store records. PhilippinesLogin reaches the Philippine login
 * page, and MemberHome adds an FAQ tile and a customer-service tile to the seeded menu before
 * signing in. The member chat and the guest chat each create one chat document, send a text and
 * receive a staff reply by polling. Each then shows that a page that has been left stops taking in
 * replies. Other tests cover the FAQ web page, a typed quick question kept on the phone, a member
 * the server has dropped, and the root login page's external link.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using AndroidHost;

namespace BelveVel.Tests
{
    public class ChatTests : PhoneTest
    {
        /// <summary>
        /// Upper bound on how long a staff reply, added straight to the store, may take to show on
        /// the open chat page.
        /// </summary>
        static readonly TimeSpan Poll = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Passes only when the text appears and then no loading dialog remains; the optional
        /// timeout applies to the text wait alone, and the second wait uses the default.
        /// </summary>
        static bool Shown(Host host, string text, TimeSpan? timeout = null) => host.WaitFor(text, timeout) && host.WaitFor(() => host.Loading() == null);

        // Whether a chat page's messages take in a helpdesk reply within one poll and a bit.
        static bool Polled(Host host, System.Collections.ObjectModel.ObservableCollection<object> messages, string text) =>
            host.WaitFor(() => messages.OfType<Syncfusion.XForms.Chat.TextMessage>().Any(m => m.Text == text), TimeSpan.FromSeconds(14));

        /// <summary>
        /// Taps a0028.png on the language page and goes through OpenLogin until chat_ph shows; the
        /// guest chat tests start from this same page.
        /// </summary>
        Host PhilippinesLogin()
        {
            var host = Start();
            Assert.True(host.WaitFor("(LangPage)"), host.Screen());
            host.Tap("a0028.png");
            Assert.True(Shown(host, "[Login]"), host.Screen());
            OpenLogin(host, () => host.Tap("Login"));
            Assert.True(Shown(host, "chat_ph"), host.Screen());
            return host;
        }

        // Maria (Philippines) logs in; the back office has put the FAQ and customer service on her home menu.
        Host MemberHome()
        {
            var host = PhilippinesLogin();
            // The tiles go into seed "MenuIcons" under country "3" before LOGIN is tapped, so the
            // home menu that follows sign-in can show "Customer Service".
            var menu = Server.Store.Seed["MenuIcons"]["3"].AsArray();
            menu.Add(new JsonObject { ["id"] = 35, ["CountryId"] = 3, ["Sort"] = 4, ["Type"] = 0, ["Name"] = "FAQ", ["Icon"] = "Help", ["Page"] = "PHPFansPage" });
            menu.Add(new JsonObject { ["id"] = 36, ["CountryId"] = 3, ["Sort"] = 5, ["Type"] = 0, ["Name"] = "Customer Service", ["Icon"] = "Chat", ["Page"] = "PHPCustomerPage" });
            host.Type("ARC", "B800000001");
            host.Type("Password", "pass1234");
            host.Tap("LOGIN");
            Assert.True(Shown(host, "Customer Service"), host.Screen());
            return host;
        }

        [Fact]
        public void MemberChatsWithCustomerServiceFromTheHomeMenu()
        {
            var host = MemberHome();
            host.Tap("Customer Service");
            Assert.True(Shown(host, "Hello, how can we help you?"), host.Screen());
            Assert.Contains("(CustomerChatPage)", host.Screen());
            // Opening the page creates exactly one chat document, tied to the signed-in member's
            // id, name and ARC.
            var doc = Assert.Single(Server.Store.ChatDocs);
            Assert.Equal((4, "MARIA SANTOS", "B800000001"), ((int)doc["member_id"], (string)doc["member_name"], (string)doc["arc_no"]));

            host.Type("Type a message", "Can I send to GCash?");
            host.Tap("Send");
            // One message is already stored when the page opens, so the member's text is the
            // second one, at index 1.
            Assert.True(host.WaitFor(() => Server.Store.ChatMessages(doc).Count == 2), host.Screen());
            Assert.Equal(("Can I send to GCash?", "MARIA SANTOS"), ((string)Server.Store.ChatMessages(doc)[1]["message"], (string)Server.Store.ChatMessages(doc)[1]["send_name"]));
            // The reply goes into the store with no call from the phone, so only polling can bring
            // it to the screen.
            Server.Store.AddChatMessage(doc, "owner", "Anna", "Yes, choose GCash as the bank.");
            Assert.True(host.WaitFor("Yes, choose GCash as the bank.", Poll), host.Screen());
            // Once the page is left, its polling stops.
            var messages = ((ViewModels.CustomerChatPageViewModel)host.CurrentPage.BindingContext).Messages;
            // The messages collection was taken before leaving, because after Back CurrentPage is
            // the home page; Polled then watches the left page's collection off screen.
            host.Back();
            Assert.True(Shown(host, "Customer Service"), host.Screen());
            Server.Store.AddChatMessage(doc, "owner", "Anna", "Anything else?");
            // The reply added after leaving must not reach the left page's messages within
            // Polled's wait.
            Assert.False(Polled(host, messages, "Anything else?"));
        }

        [Fact]
        public void FaqShowsTheQandAPageOfTheMembersCountry()
        {
            var host = MemberHome();
            host.Tap("FAQ");
            // The FAQ tile opens a web view whose address holds /FAQ/3, matching country 3 of the
            // menu tiles.
            Assert.True(Shown(host, "/FAQ/3"), host.Screen());
            Assert.Contains("(CustomerPage)", host.Screen());
            // The address comes from the "web: " line of the screen dump and is fetched directly;
            // it must be served by the stub and hold the English question, not the Vietnamese
            // text.
            var url = host.Screen().Split('\n').Single(l => l.StartsWith("web: ")).Substring(5);
            Assert.StartsWith(Server.BaseUrl, url);
            var html = new HttpClient().GetStringAsync(url).Result;
            Assert.Contains("How do I pay?", html);
            Assert.DoesNotContain("Thanh toán", html);
        }

        [Fact]
        public void GuestChatsWithCustomerServiceFromTheLoginPage()
        {
            var host = PhilippinesLogin();
            host.Tap("chat_ph");
            Assert.True(Shown(host, "Hello, how can we help you?"), host.Screen());
            // The guest page lists the quick question as a button; tapping it later shows its
            // answer on the phone.
            Assert.Contains("[How do I pay?]", host.Screen());
            var doc = Assert.Single(Server.Store.ChatDocs);
            Assert.Equal(3, (int)doc["country_id"]);
            Assert.False(string.IsNullOrEmpty((string)doc["device_id"]));

            host.Type("Type a message", "Where is my money?");
            host.Tap("Send");
            Assert.True(host.WaitFor(() => Server.Store.ChatMessages(doc).Count == 2), host.Screen());
            var sent = Server.Store.ChatMessages(doc)[1];
            Assert.Equal(("cust", "text", "Where is my money?"), ((string)sent["send_identity"], (string)sent["send_type"], (string)sent["message"]));

            host.Tap("How do I pay?");
            Assert.True(host.WaitFor("Pay at a convenience store"), host.Screen());

            // "+" sends a picture: the stored message holds its file name, and the upload is kept
            // under "doc_no/file name", its first byte checked against 0x89.
            host.Tap("+");
            Assert.True(host.WaitFor(() => Server.Store.ChatMessages(doc).Count == 3), host.Screen());
            var photo = Server.Store.ChatMessages(doc)[2];
            Assert.Equal("image", (string)photo["send_type"]);
            Assert.Equal(0x89, Server.Store.ChatUploads[$"{doc["doc_no"]}/{photo["message"]}"][0]);

            Server.Store.AddChatMessage(doc, "owner", "Anna", "It arrived this morning.");
            Assert.True(host.WaitFor("It arrived this morning.", Poll), host.Screen());

            // Taken before Back so the first page's collection can still be watched once a new
            // page is open.
            var left = ((ViewModels.GuestChatPageViewModel)host.CurrentPage.BindingContext).Messages;
            host.Tap("Back");
            Assert.True(Shown(host, "chat_ph"), host.Screen());
            // Reopening from chat_ph shows the earlier text and the picture as a link under
            // /Uploads, and no second chat document is made.
            host.Tap("chat_ph");
            Assert.True(host.WaitFor($"/Uploads/{doc["doc_no"]}/{photo["message"]}>"), host.Screen());
            Assert.Contains("Where is my money?", host.Screen());
            Assert.Single(Server.Store.ChatDocs);
            // Only the page now open polls.
            Server.Store.AddChatMessage(doc, "owner", "Anna", "Anything else?");
            // The reply reaches the reopened page, while the collection of the first, closed page
            // stays without it.
            Assert.True(host.WaitFor("Anything else?", Poll), host.Screen());
            Assert.False(Polled(host, left, "Anything else?"));
        }

        [Fact]
        public void AQandAQuestionTypedInIsNotSentToStaff()
        {
            var host = PhilippinesLogin();
            host.Tap("chat_ph");
            Assert.True(Shown(host, "[How do I pay?]"), host.Screen());
            // A question typed exactly as a quick-question label is answered on the phone and
            // never stored, so after "Thanks" is sent the document holds only the opening message
            // and "Thanks".
            host.Type("Type a message", "How do I pay?");
            host.Tap("Send");
            host.Type("Type a message", "Thanks");
            host.Tap("Send");
            var doc = Server.Store.ChatDocs.Single();
            Assert.True(host.WaitFor(() => Server.Store.ChatMessages(doc).Count == 2), host.Screen());
            Assert.Equal("Thanks", (string)Server.Store.ChatMessages(doc)[1]["message"]);
        }

        [Fact]
        public void AMemberTheBackEndNoLongerKnowsGetsItsMessage()
        {
            var host = MemberHome();
            // The member is removed under the store's lock after sign-in, so opening the chat
            // fails with "Member not found" and leaves no chat document.
            lock (Server.Store) Server.Store.Members.Remove("B800000001");
            host.Tap("Customer Service");
            Assert.True(host.WaitFor(() => host.OpenAlert?.Message == "Member not found"), host.Screen());
            Assert.Empty(Server.Store.ChatDocs);
        }

        [Fact]
        public void RootLoginCustomerButtonOpensTheLineLink()
        {
            var host = Start();
            Assert.True(host.WaitFor("(LangPage)"), host.Screen());
            host.Tap("a0029.png");
            Assert.True(Shown(host, "[kefu]"), host.Screen());
            // Counting launches first lets the assertion take only the one made by the tap;
            // CustomUrl is read on the app's loop.
            int opened = Xamarin.Essentials.Launcher.Opened.Count;
            host.Tap("kefu");
            Assert.Equal(new Uri(host.Loop.Invoke(() => BelveVel.Models.AppData.CustomUrl)), Xamarin.Essentials.Launcher.Opened.Skip(opened).Single());
        }
    }
}
