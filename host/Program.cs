// The start: plays the host's part for both plug-ins. It starts the game stand-in, loads the plug-ins
// through BepInEx's Chainloader (their Awake runs), shows the title screen, enters a world, leaves it
// and quits. The log is printed as BepInEx prints it; config files go to BepInEx/config here.
using System.Reflection;
using BepInEx.Bootstrap;
using UnityEngine;

GameRunner.Boot();
Chainloader.Start(typeof(Jotunn.Main).Assembly, Assembly.Load("EvsaNex"), Assembly.Load("OreMines"));
GameRunner.ShowTitleScreen();
GameRunner.EnterWorld();
Frame.Run(1f);
GameRunner.LeaveWorld();
Chainloader.Stop();
System.Console.WriteLine("Quit");
