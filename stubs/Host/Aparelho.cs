// Stand-in for the phone behind IOpenApp (Android's OpenApp): it writes to the console what the phone
// would open, and hands out this run's device token.
using System;

namespace EvraRix.Host
{
    public class Aparelho : IOpenApp
    {
        static readonly string token = Guid.NewGuid().ToString("N");

        public string DeviceToken() => token;

        public void OpenBrowser(string URL) => Console.WriteLine($"[navegador] {URL}");

        public void OpenDial(string number) => Console.WriteLine($"[discador] {number}");

        public void OpenMail(string To, string Subject) => Console.WriteLine($"[email] {To} | {Subject}");

        public void OpenMaps(string Nome, string Address) => Console.WriteLine($"[mapa] {Nome} | {Address}");

        public void OpenFacebook(string PageID, string UserName) => Console.WriteLine($"[facebook] {PageID} | {UserName}");

        public void OpenTwitter(string userId, string profileName) => Console.WriteLine($"[twitter] {userId} | {profileName}");

        public void OpenCalendar(string Title, string Description, string Adress, DateTime StartMillis, DateTime EndMillis)
            => Console.WriteLine($"[agenda] {Title} | {Adress} | {StartMillis:yyyy-MM-dd HH:mm} | {EndMillis:yyyy-MM-dd HH:mm}");

        public void SetTheme(string ThemeName) => Console.WriteLine($"[tema] {ThemeName}");
    }
}
