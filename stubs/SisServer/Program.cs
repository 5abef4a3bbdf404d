// Stand-in for the SIS web services: runs SisServer.Servidor until Ctrl+C.
using System;
using System.Threading;

var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
var servidor = new SisServer.Servidor(prefix);
servidor.Iniciar();
Console.WriteLine("SIS stand-in listening on " + prefix + " (Ctrl+C to stop)");
var fin = new ManualResetEventSlim();
Console.CancelKeyPress += (o, e) => { e.Cancel = true; fin.Set(); };
fin.Wait();
servidor.Detener();
