// Stand-in for Acr.UserDialogs, which is not served here: only the members that EvraRix calls.
// Each dialog writes what the phone would show to the console.
using System;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading(string title) => Console.WriteLine($"[carregando] {title}");

        public void HideLoading() => Console.WriteLine("[carregando] fim");

        public void Alert(string message, string title, string okText) => Console.WriteLine($"[alerta] {title} {message} ({okText})");
    }
}
