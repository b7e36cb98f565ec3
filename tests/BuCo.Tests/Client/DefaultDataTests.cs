using System;
using System.IO;
using System.Linq;
using Format.Tokenizers;
using Xunit;
using ZalnoTo.DomainModel;
using ZalnoTo.Formats;
using Config = ZalnoTo.DomainModel.BuCo;

namespace BuCo.Tests.Client
{
    /// <summary>
    /// The data files the client ships and MainPresenter.LoadDefaultMetadata reads into a new configuration, each
    /// read by the loader the client calls.
    /// </summary>
    public class DefaultDataTests
    {
        private static string Shipped(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientData", path);
        }

        [Fact]
        public void DefaultPeriodsLoadAsDailyAndWeeklyPeriods()
        {
            var periods = TimePeriodCollection.Load(Shipped("TimePeriods/DefaultPeriods.xml")).TimePeriods;

            Assert.Equal(new[] { "Every day", "Working days", "Weekend" }, periods.Select(p => p.ID));
            Assert.Equal(TimePeriodType.Daily, periods[0].Type);
            Assert.Equal(TimePeriodType.Weekly, periods[2].Type);
            Assert.Equal("Saturday;Sunday", periods[2].Weekdays);
        }

        [Fact]
        public void FunctionLibraryHoldsTheDefaultFunctionAndTheAlarmsTheMonitorWatches()
        {
            var library = FunctionLibrary.Load(Shipped("Functions/Default.xml"));
            var buco = new Config(null);
            foreach (Function function in library.Functions)
                buco.FunctionsLibrary.Add(function);

            Assert.NotNull(buco.DefaultFunction);
            Assert.Equal(new[] { "Fire", "Key Building Lock", "Major Error" }, library.SecurityFunctions.Select(f => f.Name));
        }

        [Fact]
        public void RemoteScriptsGiveAScriptForRemotesAndSmartSwitches()
        {
            var buco = new Config(null);
            var format = new ScriptMetadataFormat();
            foreach (var pair in new XmlTokenizer("Scripts").Tokenize(File.ReadAllText(Shipped("Data/RemoteScripts.xml"))))
                buco.Scripts.Add(format.Parse(pair.Value, new Script(buco)));

            Assert.Equal(new[] { ScriptType.Remote, ScriptType.SmartSwitch }, buco.Scripts.Select(s => s.ScriptType).ToArray());
            Assert.All(buco.Scripts, s => Assert.False(string.IsNullOrEmpty(s.Text)));
        }
    }
}
