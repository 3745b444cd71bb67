using GatewayDevice;
using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.Utils;
using PnToModbusConfigurationTool.ViewModels;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Text;
using Xunit;

namespace PnToModbusConfigurationTool.Tests
{
    public class ConnectionTests : TestBase
    {
        private readonly StringWriter _gatewayOutput = new StringWriter();
        private readonly Gateway _gateway;
        private readonly Netly.UdpClient _client = new Netly.UdpClient();
        private readonly BlockingCollection<byte[]> _replies = new BlockingCollection<byte[]>();

        public ConnectionTests()
        {
            // Port 0 goes in, and the tests never assume a port number: they always connect
            // through _gateway.Port. The gateway's log goes to _gatewayOutput, which
            // TheGatewayAcknowledgesEveryPackage reads at the end.
            _gateway = new Gateway(0, _gatewayOutput);
            _gateway.Start();
            // Every datagram the client receives is queued whole, so each Reply call takes the
            // next reply in arrival order.
            _client.OnData(data => _replies.Add(data));
        }

        public override void Dispose()
        {
            _client.Close();
            _gateway.Dispose();
            base.Dispose();
        }

        private LiPromiseTerm Reply(string lastCommand)
        {
            // Waits at most 5000 ms for a datagram, so a silent gateway fails the test with "no
            // reply" rather than hanging it. lastCommand is what ToPromiseTerm falls back on when
            // the reply has no known command prefix.
            Assert.True(_replies.TryTake(out var reply, 5000), "no reply");
            return reply.ToPromiseTerm(lastCommand);
        }

        [Fact]
        public void TheHandshakeIsAnsweredByTheGateway()
        {
            // As PnConnectionViewModel does: the handshake goes out once the client is open.
            _client.OnOpen(() => _client.ToData(LiCommando.ReadConnect));

            // Open has to come after the OnOpen registration, or the handshake isn't sent; the
            // gateway answers with header connect and content ok.
            _client.Open(new Netly.Core.Host("127.0.0.1", _gateway.Port));
            var term = Reply("connect");

            Assert.Equal(("connect", "ok"), (term.Header, term.Content));
        }

        private static byte[] Payload(ConfigWrapper wrapper)
        {
            var payload = new List<byte>();
            for (var package = wrapper.TakeOne(); package != null; package = wrapper.TakeOne())
            {
                // Each package starts with a 9-byte header: the ASCII text pn2et in bytes 0 to 4,
                // then the current index and the total count as UInt16 at offsets 5 and 7. Only
                // the bytes after it join the payload, and the loop ends when TakeOne gives null.
                Assert.Equal("pn2et", Encoding.ASCII.GetString(package, 0, 5));
                Assert.Equal(wrapper.CurrentIndex, BitConverter.ToUInt16(package, 5));
                Assert.Equal(wrapper.TotalCount, BitConverter.ToUInt16(package, 7));
                payload.AddRange(package.Skip(9));
                wrapper.UpdateCurrentState(true);
                wrapper.Forward();
            }
            return payload.ToArray();
        }

        [Fact]
        public void SerialConfigurationIsPackedWithTheSixPortsAndTheMappings()
        {
            var mainVM = CreateMainViewModel(new FakeMessageBoxService());
            Execute(mainVM, "SwitchModbusRS485View");
            CreatePage<LocalIPViewModel>(mainVM);
            mainVM.ModbusParametersSettingGroup[1].BaudRate = 9600;
            mainVM.ModbusParametersSettingGroup[1].Format = 3;
            mainVM.COMSlotSettings.Add(new COMSlotSetting { comPort = 2, module = 0x0201, insize = 8, start_address = 40, ModbusTcpIndex = 6 });

            var wrapper = new ConfigWrapper(ConfigWrapper.Mode.OnePackage) { ModbusType = mainVM.ModbusType };
            wrapper.Build(mainVM.ModbusParametersSettingGroup, mainVM.COMSlotSettings, mainVM.LocalIPLayout);
            // Five packages of at most 1024 payload bytes: four full ones give 4096 bytes and the
            // fifth the last 300, 4396 in all.
            Assert.Equal(5, wrapper.TotalCount);
            Assert.Equal(1024 + 9, wrapper.TakeOne().Length);
            var payload = Payload(wrapper);

            Assert.Equal(4396, payload.Length);
            Assert.Equal((ushort)ModbusTypes.ModbusRS485, BitConverter.ToUInt16(payload, 0));
            // The local address as a UInt32: C0 A8 00 64 is 192.168.0.100.
            Assert.Equal(0xC0A80064u, BitConverter.ToUInt32(payload, 2));
            Assert.Equal(1000u, BitConverter.ToUInt32(payload, 14));
            Assert.Equal(1u, BitConverter.ToUInt32(payload, 18));
            // Port 2 is the second 12-byte serial record: Number, BaudRate, Format.
            Assert.Equal((2, 9600u, 3), (BitConverter.ToUInt16(payload, 34), BitConverter.ToUInt32(payload, 36), BitConverter.ToUInt16(payload, 40)));
            // The six 12-byte serial records fill offsets 22 to 93, so port 2 starts at 34. The
            // next 700 bytes are 50 partner records of 14 bytes, laid out as in the TCP test, and
            // stay zero for a serial type.
            Assert.All(payload.Skip(94).Take(700), b => Assert.Equal(0, b));
            Assert.Equal(1, BitConverter.ToUInt16(payload, 794));
            // The mapping record starts at 796: comPort, insize at +12, module at +20,
            // start_address at +30 and ModbusTcpIndex at +34. It ends at 832 (796 + 36), and every
            // byte after it is zero.
            Assert.Equal((2, 8, 0x0201, 40, 6), (BitConverter.ToUInt16(payload, 796), BitConverter.ToUInt16(payload, 796 + 12),
                BitConverter.ToUInt16(payload, 796 + 20), BitConverter.ToUInt16(payload, 796 + 30), BitConverter.ToUInt16(payload, 796 + 34)));
            Assert.All(payload.Skip(832), b => Assert.Equal(0, b));
        }

        [Fact]
        public void TcpConfigurationIsPackedWithThePartnersAndDefaultLocalIP()
        {
            var partners = new ObservableCollection<ModbusTcpInfo>
            {
                new ModbusTcpInfo { MasterSlave = 1, ModbusTcpIndex = 0, IPAddress = "192.168.0.101", Port = 502, ComResWaitTimerOut = 1000, ComScanInterval = 10 },
                new ModbusTcpInfo { MasterSlave = 1 }
            };
            // No LocalIPLayout is given, so the local address at offset 2 reads 0, while offset 18
            // still holds 1.
            var wrapper = new ConfigWrapper(ConfigWrapper.Mode.OnePackage) { ModbusType = ModbusTypes.ModbusTCP };
            wrapper.Build(partners, new ObservableCollection<COMSlotSetting>(), null);

            var payload = Payload(wrapper);

            Assert.Equal((ushort)ModbusTypes.ModbusTCP, BitConverter.ToUInt16(payload, 0));
            Assert.Equal((0u, 1u), (BitConverter.ToUInt32(payload, 2), BitConverter.ToUInt32(payload, 18)));
            Assert.All(payload.Skip(22).Take(72), b => Assert.Equal(0, b));
            Assert.Equal((1, 0, 0xC0A80065u, 502, 1000, 10), (BitConverter.ToUInt16(payload, 94), BitConverter.ToUInt16(payload, 96),
                BitConverter.ToUInt32(payload, 98), BitConverter.ToUInt16(payload, 102), BitConverter.ToUInt16(payload, 104), BitConverter.ToUInt16(payload, 106)));
            Assert.Equal((1, 0u), (BitConverter.ToUInt16(payload, 108), BitConverter.ToUInt32(payload, 112)));
            Assert.Equal(0, BitConverter.ToUInt16(payload, 794));
        }

        [Fact]
        public void WrapperMovesOnOnlyThroughAcknowledgedPackages()
        {
            var wrapper = new ConfigWrapper(ConfigWrapper.Mode.OnePackage);
            Assert.Null(wrapper.TakeOne());
            Assert.False(wrapper.IsCompleted());
            wrapper.Build(new ObservableCollection<ModbusParameterSettingLayout>(), new ObservableCollection<COMSlotSetting>(), null);
            var first = wrapper.TakeOne();

            Assert.True(wrapper.IsInProgress());
            // A package starts unacknowledged; UpdateCurrentState(true) marks it, and Forward then
            // gives a new package whose state is false again. After Dispose, TotalCount is 0 and
            // TakeOne gives null.
            Assert.False(wrapper.GetCurrentState());
            wrapper.UpdateCurrentState(true);
            Assert.True(wrapper.GetCurrentState());
            wrapper.Forward();
            Assert.NotSame(first, wrapper.TakeOne());
            Assert.False(wrapper.GetCurrentState());
            wrapper.Dispose();
            Assert.Equal(0, wrapper.TotalCount);
            Assert.Null(wrapper.TakeOne());
        }

        [Fact]
        public void TheGatewayAcknowledgesEveryPackage()
        {
            _client.Open(new Netly.Core.Host("127.0.0.1", _gateway.Port));
            var wrapper = new ConfigWrapper(ConfigWrapper.Mode.OnePackage) { ModbusType = ModbusTypes.自由口 };
            wrapper.Build(new ObservableCollection<ModbusParameterSettingLayout>(), new ObservableCollection<COMSlotSetting>(), null);

            do
            {
                _client.ToData(wrapper.TakeOne());
                // Each package waits for its own reply. Any reply other than pn2et ok leaves the
                // package unacknowledged, and the Assert below fails.
                var term = Reply("pn2et");
                if (term.Header == "pn2et" && term.Content == "ok")
                {
                    wrapper.UpdateCurrentState(true);
                }
                Assert.True(wrapper.GetCurrentState());
                wrapper.Forward();
            } while (!wrapper.IsCompleted());

            // Empty lists still give the full 4396-byte payload, so the last package logged is the
            // fifth of five with 300 bytes.
            Assert.Contains("package 5/5, 300 bytes", _gatewayOutput.ToString());
        }

        [Fact]
        public void RepliesAreReadByCommandPrefixOrByTheLastCommand()
        {
            var padded = Encoding.ASCII.GetBytes("pn2etfail").Concat(new byte[4]).ToArray();
            var bare = Encoding.ASCII.GetBytes("connect");
            var unknown = Encoding.ASCII.GetBytes("busy\n\0");

            Assert.Equal(("pn2et", "fail"), (padded.ToPromiseTerm(null).Header, padded.ToPromiseTerm(null).Content));
            Assert.Equal(("connect", ""), (bare.ToPromiseTerm("pn2et").Header, bare.ToPromiseTerm("pn2et").Content));
            // A known prefix sets the header even against lastCommand; with nothing after it, the
            // content is empty. Text without a prefix becomes the content for lastCommand, with
            // the newline, the zero byte and trailing zeros dropped. Without lastCommand the
            // header is null, and null bytes give no term.
            Assert.Equal(("pn2et", "busy"), (unknown.ToPromiseTerm("pn2et").Header, unknown.ToPromiseTerm("pn2et").Content));
            Assert.Null(unknown.ToPromiseTerm(null).Header);
            Assert.Null(((byte[])null).ToPromiseTerm("connect"));
        }

        [Fact]
        public void ConnectionHistoryKeepsOneEntryPerAddressNewestFirst()
        {
            var history = new ConnectionHistory();
            var first = new PnConnectionLayout { IPAddress = "127.0.0.1", Port = 5000 };
            // A new address goes in front. An address already listed keeps its place and its
            // object and takes the newer port. So first ends at index 1 with port 6000, behind
            // 127.0.0.2.
            history.Add(first);
            history.Add(new PnConnectionLayout { IPAddress = "127.0.0.2", Port = 5000 });
            history.Add(new PnConnectionLayout { IPAddress = "127.0.0.1", Port = 5000 });
            history.Add(new PnConnectionLayout { IPAddress = "127.0.0.1", Port = 6000 });

            Assert.Equal(new[] { "127.0.0.2", "127.0.0.1" }, history.Select(h => h.IPAddress));
            Assert.Same(first, history[1]);
            Assert.Equal(6000, first.Port);
        }

        [Fact]
        public void AddressRules()
        {
            // IncrementIpAddress refuses an IPv6 address with ArgumentException.
            Assert.Throws<ArgumentException>(() => "::1".IncrementIpAddress());
        }
    }
}
