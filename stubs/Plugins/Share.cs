// Stand-in for Plugin.Share: shared messages are kept in CrossShare.Shared instead of opening the share sheet.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        static readonly List<ShareMessage> shared = new List<ShareMessage>();

        public static bool IsSupported => true;
        public static IShare Current { get; } = new ShareImplementation();
        public static IList<ShareMessage> Shared { get { lock (shared) return shared.ToArray(); } }

        class ShareImplementation : IShare
        {
            /// <summary>
            /// The plugin's Share also takes optional ShareOptions, which this stub has no
            /// parameter for.
            /// </summary>
            public Task<bool> Share(ShareMessage message)
            {
                if (message == null)
                    throw new ArgumentNullException(nameof(message));
                lock (shared) shared.Add(message);
                Console.Error.WriteLine($"[Share] {message.Title}: {message.Text} {message.Url}");
                return Task.FromResult(true);
            }
        }
    }
}
