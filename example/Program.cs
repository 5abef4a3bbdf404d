// The start: does the Android host's part and no more. It launches the app's MainLauncher activity
// on the device stand-in and hands the device the lines typed on standard input.
using System;
using Android.App;

Console.WriteLine(Device.Start(typeof(Mobile.SIS.Droid.LoginActivity).Assembly));
Device.Loop(Console.In, Console.Out);
