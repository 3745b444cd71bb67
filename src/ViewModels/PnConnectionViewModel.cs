/*
 * Opens a UDP session to a device, confirms it with a handshake and downloads the configuration
 * held on MainViewModel to it package by package. Connect validates MainVM.TargetEndPoint and
 * opens a Netly UdpClient whose callbacks drive the session: OnUdpOpen sends the handshake and
 * starts a five-second watchdog, and OnUdpData turns replies into the connected state or into
 * signals for Send. Send runs a background task that builds a ConfigWrapper, sends one package at
 * a time and blocks on _responseReceived until OnUdpData or Disconnect sets it. The UI thread, the
 * socket callbacks and that task share _activedClient, _wrapper and the last-command fields. The
 * IP and port texts are mirrored into TargetEndPoint, and each opened endpoint is appended to a
 * JSON history file.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Microsoft.Extensions.Hosting;
using NLog;
using PnToModbusConfigurationTool.AppContext;
using PnToModbusConfigurationTool.Models.Enums;
using PnToModbusConfigurationTool.Models.Observable;
using PnToModbusConfigurationTool.Models.POCO;
using PnToModbusConfigurationTool.Utils;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Threading;
using System.Text.Json;

namespace PnToModbusConfigurationTool.ViewModels
{
    public class PnConnectionViewModel : ViewModelBase
    {
        protected IMessageBoxService MessageBoxService { get { return this.GetService<IMessageBoxService>(ServiceSearchMode.PreferParents); } }

        protected IDispatcherService DispatcherService => this.GetService<IDispatcherService>();

        public virtual string Prompt { get; set; }

        /// <summary>
        /// Held through GetProperty/SetProperty as a nullable flag; every check in this class
        /// treats null the same as false.
        /// </summary>
        public bool? IsDeviceConnected { get => GetProperty(() => IsDeviceConnected); set => SetProperty(() => IsDeviceConnected, value); }

        public virtual MainViewModel MainVM { get; set; }

        public virtual TerminalData UdpOutputs { get; set; }

        /// <summary>
        ///  按钮是否允许点击
        /// </summary>
        public virtual bool AllowConnectAction { get; set; }

        public virtual bool FocusOnIPAddress { get; set; }

        public virtual bool FocusOnPort { get; set; }

        public virtual bool FocusOnConnectButton { get; set; }

        public virtual bool IsParametersReady { get; set; }

        [Required(ErrorMessage = "请输入IP.")]
        public virtual string IP { get; set; }
        /// <summary>
        /// Called by the POCO proxy after IP changes. The text is copied unchecked, and Connect
        /// later rejects anything IPAddress.TryParse cannot parse.
        /// </summary>
        public void OnIPChanged()
        {
            MainVM.TargetEndPoint.IPAddress = IP;
        }

        [Required(ErrorMessage = "请输入端口.")]
        public virtual string PortText { get; set; }
        public void OnPortTextChanged()
        {
            if (MainVM == null) return;

            if (string.IsNullOrEmpty(PortText))
            {
                MainVM.TargetEndPoint.Port = null;
                return;
            }

            // Accepts decimal 0 to 65535 without leading zeros: "8080" and "65535" match, while
            // "65536", "080" and "80a" do not.
            var regex_check_port = @"^([0-9]|[1-9]\d{1,3}|[1-5]\d{4}|6[0-4]\d{3}|65[0-4]\d{2}|655[0-2]\d|6553[0-5])$";
            if (System.Text.RegularExpressions.Regex.IsMatch(PortText, regex_check_port))
            {
                MainVM.TargetEndPoint.Port = ConvertToPort(PortText);
            }
            else
            {
                // Rejected text is replaced by the last accepted port, or by null when none was
                // set. That re-enters this handler with acceptable or empty text, so the stored
                // port keeps its last valid value.
                PortText = ConvertToPortText(MainVM.TargetEndPoint.Port);
            }
        }

        public virtual ConnectionHistory ConnectionHistories { get; set; }

        public virtual PnConnectionLayout SelectedConnection { get; set; }
        public void OnSelectedConnectionChanged()
        {
            // Clearing the selection empties the endpoint but leaves the IP and port texts as they
            // were.
            if (SelectedConnection == null)
            {
                MainVM.TargetEndPoint.IPAddress = null;
                MainVM.TargetEndPoint.Port = null;

                return;
            }

            // Assigning IP and PortText also runs OnIPChanged and OnPortTextChanged, which write
            // the endpoint as well.
            IP = SelectedConnection?.IPAddress;
            PortText = ConvertToPortText(SelectedConnection?.Port);
            MainVM.TargetEndPoint.IPAddress = SelectedConnection?.IPAddress;
            MainVM.TargetEndPoint.Port = SelectedConnection?.Port;
        }

        public virtual string NextCommandTextBaseOnDeviceStatus { get; set; }

        [Command]
        public void OnViewLoaded()
        {
            var parent = (this as ISupportParentViewModel).ParentViewModel;
            MainVM = parent as MainViewModel;
            MainVM.PageFourViewModel = this;

            // True only when COMSlotSettings holds entries; a null list makes the comparison
            // false.
            IsParametersReady = MainVM.COMSlotSettings?.Count > 0;

            LoadConnectionMRUList();
        }

        [Command]
        public void TabOnEnter()
        {
            // Moves focus to the first missing value in the order IP, port, connect button.
            if (string.IsNullOrEmpty(MainVM.TargetEndPoint.IPAddress))
            {
                FocusOnIPAddress = true;
                return;
            }
            if (MainVM.TargetEndPoint.Port == null)
            {
                FocusOnPort = true;
                return;
            }
            FocusOnConnectButton = true;
        }

        [Command]
        public void ConnectOrDisconnect()
        {
            if (IsDeviceConnected != null && IsDeviceConnected == true)
            {
                Disconnect();
            }
            else
            {
                Connect();
            }
        }

        [Command]
        public void Send(int? parameter)
        {
            // Sending needs a confirmed handshake, not just an open socket.
            if (IsDeviceConnected == null || IsDeviceConnected == false)
            {
                MessageBoxService.ShowMessage("请先与设备建立连接。");
                return;
            }

            try
            {
                // The finally block runs as soon as the task is queued, so IsParametersReady is
                // back to true while the transfer may still be running.
                IsParametersReady = false;

                // A non-null wrapper means a transfer is in progress; a second Send then returns
                // without sending anything.
                if (_wrapper != null) return;
                this._wrapper = new ConfigWrapper(ConfigWrapper.Mode.OnePackage);

                Task.Run(() =>
                {
                    bool finished = false;
                    this._wrapper.ModbusType = MainVM.ModbusType;
                    // ModbusRS485 and 自由口 use the same Build overload with the parameter groups;
                    // every other ModbusType is built from a TCP entry list.
                    if (MainVM.ModbusType == ModbusTypes.ModbusRS485)
                    {
                        this._wrapper.Build(MainVM.ModbusParametersSettingGroup, MainVM.COMSlotSettings, MainVM.LocalIPLayout);
                    }
                    else if (MainVM.ModbusType == ModbusTypes.自由口)
                    {
                        this._wrapper.Build(MainVM.ModbusParametersSettingGroup, MainVM.COMSlotSettings, MainVM.LocalIPLayout);
                    }
                    else
                    {
                        ObservableCollection<ModbusTcpInfo> modbusTcpInfos = new ObservableCollection<ModbusTcpInfo>();
                        // With a parameter, every stored entry gets that MasterSlave value, and
                        // the list is padded to DeviceInfo.ModbusTcpCount with default entries
                        // carrying it. For example, three stored entries and a parameter of 1 give
                        // those three entries MasterSlave 1, plus ModbusTcpCount minus 3 blank
                        // ones. The stored entries are changed in place, and without a parameter
                        // the list is sent as it is.
                        if (parameter != null)
                        {
                            for (int i = 0; i < DeviceInfo.ModbusTcpCount; i++)
                            {
                                if (MainVM.ModbusTcpList != null && MainVM.ModbusTcpList.Count > i)
                                {
                                    var item = MainVM.ModbusTcpList[i];
                                    item.MasterSlave = (ushort)parameter.Value;
                                    modbusTcpInfos.Add(item);
                                }
                                else
                                {
                                    var item = new ModbusTcpInfo()
                                    {
                                        MasterSlave = (ushort)parameter.Value,
                                    };
                                    modbusTcpInfos.Add(item);
                                }
                            }
                        }
                        else
                        {
                            modbusTcpInfos = MainVM.ModbusTcpList;
                        }
                        this._wrapper.Build(modbusTcpInfos, MainVM.COMSlotSettings, MainVM.LocalIPLayout);
                    }

                    do
                    {
                        // TakeOne returning null ends the loop with finished still false, so
                        // running out of packages before IsCompleted reports true ends as a
                        // failure.
                        var data = this._wrapper.TakeOne();
                        if (data == null) break;

                        // Set before each send so OnUdpData parses the reply as a WriteDeviceInfo
                        // answer.
                        LastWriteCommand = LiCommando.WriteDeviceInfo;
                        _activedClient.ToData(data);
                        if (ServiceLocator.Ioc<ProgramPreferenceViewModel>().ShowDebug)
                        {
                            // Each byte becomes two uppercase hex digits separated by spaces, e.g.
                            // bytes 10 and 255 give "0A FF".
                            string bytesStr = string.Join(" ", data.Select(b => b.ToString("X2")));
                            UdpOutputs.Send("发送数据：", false);
                            UdpOutputs.Send(bytesStr, true);
                        }
                        else
                        {
                            UdpOutputs.Send($"配置已下发，数据长度：{data.Length}。", false);
                        }
                        // An "ok" or "fail" reply in OnUdpData, or a Disconnect, signals this
                        // event. Any other reply leaves the wait blocked.
                        _responseReceived.WaitOne();

                        // Stops and reports failure when the wrapper does not mark the current
                        // package as confirmed, or is gone after a Disconnect.
                        if (_wrapper == null || _wrapper.GetCurrentState() == false)
                        {
                            finished = false;
                            break;
                        }
                        // The loop repeats until IsCompleted, queried after Forward, returns true.
                        this._wrapper.Forward();
                        finished = this._wrapper.IsCompleted();
                    } while (finished == false);

                    if (finished == true)
                    {
                        UdpOutputs.Send("<< 配置下发【成功】。", true);
                    }
                    else
                    {
                        UdpOutputs.Send("传输失败。", false);
                    }
                    // Clears a signal that arrived with no one waiting, such as a late reply, so
                    // the next transfer cannot pass its first wait early.
                    _responseReceived.Reset();
                }).ContinueWith((t) =>
                {
                    if (t.IsFaulted)
                    {
                        UdpOutputs.Send("传输失败：" + t.Exception.GetBaseException().Message, true);
                    }
                    if (_wrapper != null)
                    {
                        _wrapper.Dispose();
                        _wrapper = null;
                    }
                });
            }
            finally
            {
                IsParametersReady = true;
            }
        }

        [Command]
        public void ResetIPAddress()
        {
            MainVM.TargetEndPoint.IPAddress = "";
            IP = "";
        }

        [Command]
        public void ResetPort()
        {
            MainVM.TargetEndPoint.Port = null;
            PortText = null;
        }

        [Command]
        public void ClearLog()
        {
            UdpOutputs.Clear();
        }

        [Command]
        public void ConnectionChanged()
        {
            // Unlike a full selection change, this copies only the port of the chosen history
            // entry.
            if (SelectedConnection == null) return;

            MainVM.TargetEndPoint.Port = SelectedConnection.Port;
        }

        /// <summary>
        /// Null whenever no session exists. Connect builds a client only while it is null, and the
        /// close and error paths set it back to null.
        /// </summary>
        private Netly.UdpClient? _activedClient;
        private Logger _logger;
        private ConfigWrapper? _wrapper;
        private object _backgroundThreadLocker = new object();
        /// <summary>
        /// Each Set releases one WaitOne in Send and then resets by itself.
        /// </summary>
        private AutoResetEvent _responseReceived = new AutoResetEvent(false);

        public virtual bool ConnectButtonEnabled { get; set; } = true;

        /// <summary>
        /// LastReadCommand is cleared by the first data received after the handshake, so the
        /// handshake is answered once. LastWriteCommand is set by each send and stays set
        /// afterwards.
        /// </summary>
        private string LastReadCommand;
        private string LastWriteCommand;

        public PnConnectionViewModel()
        {
            _logger = LogManager.GetCurrentClassLogger();

            Prompt = "";
            this.AllowConnectAction = true;
            // TerminalData is given the dispatcher of the thread constructing this view model.
            this.UdpOutputs = new TerminalData(Dispatcher.CurrentDispatcher);
            this.IsDeviceConnected = false;
            this.NextCommandTextBaseOnDeviceStatus = "连接";
        }

        protected override void OnInitializeInDesignMode()
        {
            base.OnInitializeInDesignMode();

        }

        private DeviceInfo? _finalWrapper { get; set; }

        /// <summary>
        /// For example 8080 becomes "8080", and null stays null.
        /// </summary>
        private string? ConvertToPortText(int? port)
        {
            if (port == null)
            {
                return null;
            }
            return Convert.ToString((int)port);
        }

        /// <summary>
        /// Returns null for empty or non-integer text; the range is checked by the regex in
        /// OnPortTextChanged, not here.
        /// </summary>
        private int? ConvertToPort(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;

            int port = 0;
            if (int.TryParse(text, out port))
            {
                return port;
            }
            return null;
        }

        #region Local method

        private void OnUdpOpen()
        {
            // Only the log writes go through the dispatcher; the handshake and the watchdog start
            // outside it.
            DispatcherService.Invoke(() =>
            {
                UdpOutputs.Send($"--------------- begin ----------------", false);
                UdpOutputs.Send($"建立与[{MainVM.TargetEndPoint.IPAddress.ToString() + ":" + MainVM.TargetEndPoint.Port.ToString()}]的连接中...", false);
            });

            SendHandshakeCommand();

            CloseConnectionIfTimeOut();
        }

        /// <summary>
        /// Writes nothing when the client is already gone, for example when ResetConnection closes
        /// it.
        /// </summary>
        private void OnUdpClose()
        {
            if (_activedClient == null) return;

            // The message depends on how far the session got: confirmed by handshake, open but
            // never answered, or never opened.
            if (IsDeviceConnected != null && IsDeviceConnected == true)
            {
                UdpOutputs.Send($"当前连接已被关闭。", true);
            }
            else
            {
                if (_activedClient.IsOpened)
                {
                    UdpOutputs.Send($"连接已建立，但无法从主机收到响应。", true);
                }
                else
                {
                    UdpOutputs.Send($"无法连接到主机。", true);
                }
            }

            ResetConnection();
        }

        private void OnUdpData(byte[] data)
        {
            // The handshake reply is matched against LastReadCommand, and whatever data comes
            // first clears it. A non-matching first packet therefore leaves the session
            // unconfirmed until the watchdog closes it.
            if (LastReadCommand.IsNotEmpty())
            {
                var pts = data.ToPromiseTerm(LastReadCommand);
                LastReadCommand = null;

                if (pts != null && pts.Header.IsNotEmpty())
                {
                    if (pts.Header.Equals(LiCommando.ReadConnect))
                    {
                        _logger.Info("Connected to host successfully.");

                        // The connected state is taken only while the client is still open, so a
                        // reply landing after a reset changes nothing.
                        if (_activedClient != null && _activedClient.IsOpened)
                        {
                            NextCommandTextBaseOnDeviceStatus = "断开";
                            IsDeviceConnected = true;
                            AllowConnectAction = true;
                            ConnectButtonEnabled = true;
                            UdpOutputs.Send($"** 连接成功。", true);
                        }
                    }
                }
            }

            if (LastWriteCommand.IsNotEmpty())
            {
                var pts = data.ToPromiseTerm(LastWriteCommand);

                if (pts != null && pts.Header.IsNotEmpty())
                {
                    if (pts.Header.Equals(LiCommando.WriteDeviceInfo))
                    {
                        // "ok" confirms the current package when the wrapper reports it in
                        // progress, prints progress as CurrentIndex + 1 of TotalCount and then
                        // releases the waiting Send. For example, CurrentIndex 0 of 4 shows 1/4.
                        if (pts.Content == "ok")
                        {
                            if (_wrapper != null && _wrapper.IsInProgress())
                            {
                                _wrapper.UpdateCurrentState(true);
                            }
                            if (_wrapper != null)
                            {
                                UdpOutputs.Send($"<< 已发送 {_wrapper.CurrentIndex + 1}/{_wrapper.TotalCount}", true);
                            }
                            _responseReceived.Set();
                        }
                        else if (pts.Content == "fail")
                        {
                            UdpOutputs.Send($"<< 配置下发【失败】。", true);
                            // The package stays unconfirmed, so the waiting transfer stops.
                            _responseReceived.Set();
                        }
                        else
                        {
                            UdpOutputs.Send($"<< 远程主机返回 " + pts.Content, true);
                        }
                    }
                }
            }
        }

        private void OnUdpError(Exception exception)
        {
            _logger.Error("Error occured: " + exception.Message);
            UdpOutputs.Send("异常： " + exception.Message, true);

            // Closes and drops the client and returns to the disconnected state, so Connect can
            // build a new client.
            _activedClient?.Close();
            _activedClient = null;
            IsDeviceConnected = false;
            AllowConnectAction = true;
            ConnectButtonEnabled = true;
        }

        private void ResetConnection()
        {
            if (_activedClient != null)
            {
                // Cleared before closing, so the close callback sees the client gone.
                var client = _activedClient;
                _activedClient = null;
                client.Close();
            }
            // Flags and log lines are reset even when no client existed.
            AllowConnectAction = true;
            IsDeviceConnected = false;
            ConnectButtonEnabled = true;
            UdpOutputs.Send($"连接已断开。", false);
            UdpOutputs.Send($"---------------  end  ----------------", true);
        }

        private void CloseConnectionIfTimeOut()
        {
            // The watchdog runs on its own background thread, so it neither blocks the socket
            // callback nor keeps the process alive. It checks once a second for five seconds and
            // prints the countdown 5, 4, 3, 2, 1.
            Thread timeoutWatch = new Thread(new ThreadStart(() =>
            {
                // wait for response
                var count = 5;
                while (count > 0)
                {
                    Thread.Sleep(1000);
                    if (this.IsDeviceConnected != null && this.IsDeviceConnected == true) break;

                    UdpOutputs.Send(count.ToString(), false);
                    count--;
                }

                if (this.IsDeviceConnected != null && this.IsDeviceConnected == true) return;

                // use DispatcherService.Invoke to pass the code into UI thread and let UI thread
                // run it...
                DispatcherService.Invoke(() =>
                {
                    // Checked again on the UI thread because the handshake reply may arrive
                    // between the loop and this call. Message id 1 goes to the PnConnectionView
                    // recipient before the reset.
                    if (IsDeviceConnected == null || IsDeviceConnected != true)
                    {
                        _logger.Error("Connection closed due to no response.");
                        UdpOutputs.Send($"未收到响应，连接将断开。", true);
                        Messenger.Default.Send(new ToViewMessage() { MsgId = 1 }, "PnConnectionView");
                        ResetConnection();
                    }
                });
            }));
            timeoutWatch.IsBackground = true;
            timeoutWatch.Start();
        }

        private void SendHandshakeCommand()
        {
            // Set before the send so the reply cannot arrive before OnUdpData knows what to parse
            // it as.
            LastReadCommand = LiCommando.ReadConnect;
            _activedClient.ToData(LastReadCommand);
        }

        private void LoadConnectionMRUList()
        {
            // The history file is a relative path, so it is resolved against the current working
            // directory.
            if (File.Exists("ConnMRU.list"))
            {
                var data = File.ReadAllText("ConnMRU.list");
                // Empty content, "{}" or "[]" mean an empty history, and a null deserialization
                // result is replaced below.
                if (string.IsNullOrEmpty(data) || data == "{}" || data == "[]")
                {
                    ConnectionHistories = new ConnectionHistory();
                }
                else
                {
                    ConnectionHistories = JsonSerializer.Deserialize<ConnectionHistory>(data, new JsonSerializerOptions { AllowTrailingCommas = true });
                }
            }

            if (ConnectionHistories == null)
            {
                ConnectionHistories = new ConnectionHistory();
            }

            if (ConnectionHistories.Count > 0)
            {
                // Preselecting the first entry runs OnSelectedConnectionChanged, which fills the
                // IP and port boxes.
                SelectedConnection = ConnectionHistories[0];
            }
        }

        private void SaveConnectionToMRUList()
        {
            // Adds the TargetEndPoint object itself and rewrites the whole file as indented JSON.
            ConnectionHistories.Add(MainVM.TargetEndPoint);
            var data = JsonSerializer.Serialize(ConnectionHistories, new JsonSerializerOptions() { WriteIndented = true, AllowTrailingCommas = true });
            File.WriteAllText("ConnMRU.list", data);
        }

        private void Connect()
        {
            // Checks run in order: both values missing, an IP that IPAddress.TryParse rejects,
            // then a port that is null or 0; each stops with its own message.
            if (string.IsNullOrEmpty(MainVM.TargetEndPoint.IPAddress) &&
                    MainVM.TargetEndPoint.Port == null)
            {
                MessageBoxService.ShowMessage("请填写要连接的IP地址和端口。");
                return;
            }

            if (!System.Net.IPAddress.TryParse(MainVM.TargetEndPoint.IPAddress, out _))
            {
                MessageBoxService.ShowMessage("请填写要连接的IP地址。");
                return;
            }

            if (MainVM.TargetEndPoint.Port == null || MainVM.TargetEndPoint.Port == 0)
            {
                MessageBoxService.ShowMessage("请填写要连接的端口。");
                return;
            }

            // Both buttons stay disabled until OnUdpData confirms the handshake, OnUdpError fires
            // or ResetConnection runs.
            AllowConnectAction = false;
            ConnectButtonEnabled = false;
            ClearLog();

            // The lock and the null check keep a second client from being built while one exists.
            // The history is written as soon as Open is called, before any reply.
            lock (_backgroundThreadLocker)
            {
                if (_activedClient != null) return;

                _activedClient = new Netly.UdpClient();
                _activedClient.OnOpen(OnUdpOpen);
                _activedClient.OnClose(OnUdpClose);
                _activedClient.OnError(OnUdpError);
                _activedClient.OnData(OnUdpData);
                // The port cast cannot fail here because null was rejected above.
                _activedClient.Open(new Netly.Core.Host(MainVM.TargetEndPoint.IPAddress, (int)MainVM.TargetEndPoint.Port));

                SaveConnectionToMRUList();
            }
        }

        private void Disconnect()
        {
            ResetConnection();
            if (_wrapper != null)
            {
                _wrapper.Dispose();
                _wrapper = null;
                // Releases a transfer waiting for a reply; it finds no wrapper and stops.
                _responseReceived.Set();
            }
            else
            {
                // With no transfer running, any stale signal is dropped so the next Send waits for
                // a real reply.
                _responseReceived.Reset();
            }
            NextCommandTextBaseOnDeviceStatus = "连接";
        }

        #endregion Local method

        /// <summary>
        /// Returns the page to its initial state: connection closed, log emptied, buttons enabled,
        /// IsParametersReady cleared and focus requested on the IP box.
        /// </summary>
        public void CleanUp()
        {
            ResetConnection();
            UdpOutputs.Clear();
            AllowConnectAction = true;
            IsDeviceConnected = false;
            IsParametersReady = false;
            FocusOnIPAddress = true;
        }
    }
}
