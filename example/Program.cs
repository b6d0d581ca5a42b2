using System;
using PriroTia.Chorus.Framework.LocalMode;

// Registers one subscriber and one publisher on the message name "greet", sends one message and
// prints what the subscriber returned.
var framework = new LocalModeFramework();
framework.RegisterSubscriber<string, string>(name => "Hello, " + name + "!", "greet");
var ticket = framework.RegisterPublisher<string, string>("greet");
Console.WriteLine(ticket.Executor.Execute("Chorus"));
framework.Shutdown();
