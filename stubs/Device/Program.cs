// Stands in for the phone: the device that launches the app, shows its screens as text and takes the user's typed input.
using Acr.UserDialogs;
using Android.Content.Res;
using lorveRix.Droid;
using Plugin.Connectivity;
using Stubs.Android;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Stubs.Device
{
    /// <summary>
    /// The device: keeps its data folder (DEVICE_DATA_DIR; --fresh empties it), starts with the network off on --offline,
    /// launches the head's app, prints its screens (Screen) and runs the typed lines of Help, commands in the background.
    /// </summary>
    public static class Program
    {
        private const string Help = @"set <Property> <value>, run <Command|Method> [item index], run <List>[i].<Command>,
ok | cancel (the open confirm), net off | net on, disk <free MB> | disk, rotate, back, show, help, quit";

        public static void Main(string[] args)
        {
            var data = Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "lorveRix-device");
            Environment.SetEnvironmentVariable("DEVICE_DATA_DIR", data);
            if (args.Contains("--fresh") && Directory.Exists(data))
            {
                Directory.Delete(data, true);
            }
            Directory.CreateDirectory(data);
            Console.WriteLine($"[device] data folder {data}; type help");
            ((ConnectivityImplementation)CrossConnectivity.Current).SetConnected(!args.Contains("--offline"));
            Phone.Launch(typeof(MainApplication).Assembly);
            Phone.Presenter.Changed += (s, e) => Screen.Schedule();
            Screen.Schedule();
            for (string line; (line = Console.ReadLine()?.Trim()) != null && line != "quit";)
            {
                try
                {
                    Do(line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries).Concat(new string[2]).ToArray());
                }
                catch (Exception e)
                {
                    Console.WriteLine("[device] " + e.Message);
                }
            }
            Environment.Exit(0);
        }

        private static void Do(string[] words)
        {
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;
            switch (words[0])
            {
                case null:
                    break;
                case "help":
                    Console.WriteLine(Help);
                    break;
                case "show":
                    Screen.Print();
                    break;
                case "ok":
                case "cancel":
                    var ok = words[0] == "ok";
                    Background(() => dialogs.Answer(dialogs.HasPendingConfirm ? ok : throw new InvalidOperationException("no confirm is open")));
                    break;
                case "net":
                    Background(() => ((ConnectivityImplementation)CrossConnectivity.Current).SetConnected(words[1] == "on"));
                    break;
                case "disk":
                    // Free storage is set by hand rather than measured: disk 5 shifts 5 left by 20
                    // bits into 5242880 bytes.
                    Phone.FreeSpace = words[1] == null ? (long?)null : long.Parse(words[1]) << 20;
                    break;
                case "rotate":
                    // This only flips between portrait and landscape and calls
                    // OnConfigurationChanged on each live activity, whereas Android by default
                    // destroys and recreates the activity on rotation unless it declares that
                    // change as handled.
                    Phone.Rotate(Resources.System.Configuration.Orientation == Orientation.Landscape ? Orientation.Portrait : Orientation.Landscape);
                    Screen.Schedule();
                    break;
                case "back":
                    Background(() => Phone.Back());
                    break;
                case "set":
                    var owner = Owner(words[1]);
                    var property = owner.GetType().GetProperty(words[1]);
                    property.SetValue(owner, Convert.ChangeType(words[2] ?? "", property.PropertyType));
                    break;
                case "run":
                    Run(words[1], words[2]);
                    break;
                default:
                    throw new ArgumentException("unknown; type help");
            }
        }

        /// <summary>Runs a command (of an item of a list; with an item where it takes one) or a parameterless method.</summary>
        private static void Run(string target, string index)
        {
            var itemCommand = Regex.Match(target, @"^(\w+)\[(\d+)\]\.(\w+)$");
            var owner = Owner(itemCommand.Success ? itemCommand.Groups[1].Value : target);
            if (itemCommand.Success)
            {
                owner = Item(owner, itemCommand.Groups[1].Value, itemCommand.Groups[2].Value);
                target = itemCommand.Groups[3].Value;
            }
            var property = owner.GetType().GetProperty(target);
            var list = property?.PropertyType.IsGenericType == true ? Screen.ListOf(owner.GetType(), property.PropertyType.GetGenericArguments()[0]) : null;
            var parameter = list == null ? null : Item(owner, list.Name, index ?? throw new ArgumentException($"run {target} <{list.Name} index>"));
            if (property == null)
            {
                var method = owner.GetType().GetMethod(target, Type.EmptyTypes);
                Background(() => method.Invoke(owner, null));
            }
            else
            {
                Background(() => ((ICommand)property.GetValue(owner)).Execute(parameter));
            }
        }

        /// <summary>The view model on screen that has the member named.</summary>
        private static object Owner(string member) =>
            Screen.Models().FirstOrDefault(m => m.GetType().GetMember(member ?? "").Length > 0) ?? throw new ArgumentException(member + " is not on this screen");

        private static object Item(object owner, string list, string index) =>
            ((IEnumerable)owner.GetType().GetProperty(list).GetValue(owner) ?? new object[0]).Cast<object>().ElementAt(int.Parse(index));

        /// <summary>
        /// User actions run on thread-pool threads rather than one UI thread, and their errors are
        /// printed instead of crashing the app; a reflected call's wrapping exception is unwrapped
        /// to its inner message.
        /// </summary>
        private static void Background(Action action) => Task.Run(() =>
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("[device] " + (e.InnerException ?? e).Message);
            }
        });
    }
}
