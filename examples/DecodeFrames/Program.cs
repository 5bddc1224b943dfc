using System;
using EVDARIA.Zalvoto.Protocal.RalleVex.dt6650;
using Zalvoto.ProtocalLib;

// Decodes each argument, one 34-byte frame as 68 hex digits, with one decoder for all of them.
var protocol = new TesterProtocol();
var lines = new DataAnalyze_SDCard();
foreach (string hex in args)
{
    if (!protocol.iniFromBytes(Convert.FromHexString(hex)))
    {
        Console.WriteLine("Not a data frame: " + hex);
        continue;
    }
    var data = protocol.return6650data;
    Console.WriteLine(data.strfunction);
    Console.WriteLine(lines.ayDataCharToLines(data.strparameters));
    Console.WriteLine(lines.ayDataCharToLines(data.strresults));
    Console.WriteLine(data.strstatus);
    Console.WriteLine(data.strtestresult);
}
