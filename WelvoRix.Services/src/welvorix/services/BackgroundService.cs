/*
 * Runs one message loop on a dedicated thread. The loop takes ConcurrentMessage items from a
 * blocking FIFO queue and passes each one to the handler attached to it. Other services register
 * one handler per MessageId and then post through the Send*Event methods. Those methods attach the
 * registered handler and enqueue the message only if a handler exists; otherwise the message is
 * silently dropped. A one-shot timer can re-arm itself every 10 ms to enqueue SipTimer messages.
 * The constructor seeds default settings and starts the thread, so messages sent before their
 * handler is registered are lost.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Extensions.Logging;
using WelvoRix.Core;
using static WelvoRix.Core.Events;
using WelvoRix.Services.Interfaces;
using Events = WelvoRix.Core;

namespace WelvoRix.Services
{
    public class BackgroundService : IBackgroundService
    {
        private Thread _serviceThread;
        private Timer _timer;
        /// <summary>
        /// The ConcurrentQueue backing makes Take return messages in the order they were added.
        /// </summary>
        private BlockingCollection<ConcurrentMessage> _messageQueue;
        private bool _started;
        private Dictionary<Events.ConcurrentMessage.MessageId, IConcurrentMessageHandler> _messagehandlerMap;
        /// <summary>
        /// This interval is used both as the first due time and as every re-arm delay.
        /// </summary>
        int TIME_INTERVAL_IN_MILLISECONDS = 10;
        
        //declare logger
        private ILogger<BackgroundService> _log;

        public BackgroundService(ISettingsService settingsService, IStringResource stringResource, ILogger<BackgroundService> log)
        {
            // If Config is null, the null-conditional makes the comparison false, so a default
            // Config is written only for an existing empty collection. The same applies to
            // UserPreferences.
            if (settingsService.Config?.Count == 0)
            {
                Config c = new Config();
                settingsService.UpdateConfig(c);
            }

            if (settingsService.UserPreferences?.Count == 0)
            {
                Preferences p = new Preferences(stringResource);
                settingsService.UpdatePreferences(p);
            }
            settingsService.SaveChanges();
            // The thread is only created here. StartThread, called at the end of the constructor,
            // starts it after the queue, map and logger exist.
            _serviceThread = new Thread(new ParameterizedThreadStart(ServiceRunner));
            _messageQueue = new BlockingCollection<ConcurrentMessage>(new ConcurrentQueue<ConcurrentMessage>());
            _messagehandlerMap = new Dictionary<Events.ConcurrentMessage.MessageId, IConcurrentMessageHandler>();
            _log = log;
            StartThread();
        }

        public void RegisterMessageHandler(ConcurrentMessage.MessageId[] messageIds, IConcurrentMessageHandler handler)
        {
            foreach (Events.ConcurrentMessage.MessageId m in messageIds)
            {
                // Dictionary.Add throws on a MessageId that is already registered. Ids added
                // earlier in the same call stay registered.
                _messagehandlerMap?.Add(m, handler);
            }
        }

        private void Callback(Object state)
        {
            // Callback and StopResipTimer share the lock on this. If the lock is taken, this tick
            // does nothing and does not re-arm the timer, which ends the chain of ticks.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    Events.ConcurrentMessage msg = new Events.ConcurrentMessage();

                    msg.MessageIdentifier = Events.ConcurrentMessage.MessageId.SipTimer;

                    IConcurrentMessageHandler handler;
                    if (_messagehandlerMap.TryGetValue(msg.MessageIdentifier, out handler))
                    {
                        msg.MessageHandler = handler;

                        SendMessage(msg);
                    }
                    // The timer is re-armed only after the message is queued, so ticks never
                    // overlap. After StopResipTimer sets _timer to null, no re-arm happens.
                    _timer?.Change(TIME_INTERVAL_IN_MILLISECONDS, Timeout.Infinite);
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        public void StartResipTimer()
        {
            // Timeout.Infinite as the period makes each timer fire once. Callback schedules every
            // tick after the first.
            _timer = new Timer(Callback, null, TIME_INTERVAL_IN_MILLISECONDS, Timeout.Infinite);
        }

        public void StopResipTimer()
        {
            _log.LogInformation("StopResipTimer");

            // If a tick currently holds the lock, this call returns without disposing the timer.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    _timer?.Dispose();
                    _timer = null;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        public void ServiceRunner(Object obj)
        {
            try
            {
                ProcessMessage();
            } catch (Exception ex)
            {
                // After an exception the loop is restarted on a new thread after about 10 ms. The
                // queue is kept, so pending messages survive the restart.
                System.Console.WriteLine(ex.ToString());

                
                System.Threading.Tasks.Task t = System.Threading.Tasks.Task.Run(async () => {
                    await System.Threading.Tasks.Task.Delay(10);
                    _serviceThread = new Thread(new ParameterizedThreadStart(ServiceRunner));
                    StartThread(); });

            }

        }

        
        /// <summary>
        /// A Thread object can be started only once, which is why ServiceRunner builds a new Thread
        /// before calling this again. StartThread also sets _started back to true.
        /// </summary>
        public void StartThread()
        {
            _started = true;
            
            _serviceThread.Start(this);
        }

        public void StopThread()
        {
            _log.LogInformation("StopThread");

            _started = false;

            // The dummy event wakes the blocking Take so the loop can see _started is false. It is
            // only queued if a Connection handler is registered; otherwise the thread stays
            // blocked and the Join below times out after 1 s.
            WelvoRixEvent connectionEvent = new DummyEvent();

            SendConnectionEvent(connectionEvent);

            _serviceThread.Join(1000);
        }

        public void SendMessage(Events.ConcurrentMessage msg)
        {
            _messageQueue.Add(msg);
        }

        //Message are put in sink/queue for processing from other services
        public void SendConnectionEvent(WelvoRixEvent ev)
        {
            // Each Send*Event method follows the same pattern: build the message, look up the
            // handler for its id, attach it and enqueue. Without a handler the event is dropped
            // with no error.
            Events.ConcurrentMessage msg = new Events.ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = Events.ConcurrentMessage.MessageId.Connection;
            
            IConcurrentMessageHandler handler;
            if (_messagehandlerMap.TryGetValue(msg.MessageIdentifier, out handler))
            {
                msg.MessageHandler = handler;

                SendMessage(msg);
            }
        }

        /// <summary>
        /// Uses the same lookup and enqueue as SendConnectionEvent, with the Registration id.
        /// </summary>
        public void SendRegistrationEvent(WelvoRixEvent ev)
        {
            Events.ConcurrentMessage msg = new Events.ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = Events.ConcurrentMessage.MessageId.Registration;
            
            IConcurrentMessageHandler handler;
            if (_messagehandlerMap.TryGetValue(msg.MessageIdentifier, out handler))
            {
                msg.MessageHandler = handler;

                SendMessage(msg);
            }
        }

        public void SendTunnelEvent(WelvoRixEvent ev)
        {
            Events.ConcurrentMessage msg = new Events.ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = Events.ConcurrentMessage.MessageId.Tunnel;
            
            IConcurrentMessageHandler handler;
            if (_messagehandlerMap.TryGetValue(msg.MessageIdentifier, out handler))
            {
                msg.MessageHandler = handler;

                SendMessage(msg);
            }
        }

        public void SendControlEvent(WelvoRixEvent ev)
        {
            Events.ConcurrentMessage msg = new Events.ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = Events.ConcurrentMessage.MessageId.Control;
            
            IConcurrentMessageHandler handler;
            if (_messagehandlerMap.TryGetValue(msg.MessageIdentifier, out handler))
            {
                msg.MessageHandler = handler;

                SendMessage(msg);
            }
        }

        public void SendCallEvent(WelvoRixEvent ev)
        {
            Events.ConcurrentMessage msg = new Events.ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = Events.ConcurrentMessage.MessageId.Call;
            
            IConcurrentMessageHandler handler;
            if (_messagehandlerMap.TryGetValue(msg.MessageIdentifier, out handler))
            {
                msg.MessageHandler = handler;

                SendMessage(msg);
            }
        }

        /// <summary>
        /// Processes messages on a pool thread until stoppingToken is cancelled.
        /// </summary>
        public System.Threading.Tasks.Task ProcessMessage(CancellationToken stoppingToken)
        {
            // Take(stoppingToken) throws OperationCanceledException on cancellation, which ends
            // the task as cancelled. If this loop and the thread loop both run, they take from the
            // same queue and each message goes to only one of them.
            return System.Threading.Tasks.Task.Run(() =>
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    ConcurrentMessage msg = _messageQueue.Take(stoppingToken);

                    msg.MessageHandler?.ProcessEventHandler(msg);
                }
            }, stoppingToken);
        }

        //Processing messages from UI
        public void ProcessMessage()
        {
            // _started is checked only between messages, while Take blocks until an item arrives.
            while (_started)
            {
                ConcurrentMessage msg = _messageQueue.Take();

                // Messages built by the Send methods always carry a handler. The null check covers
                // messages queued directly through SendMessage without one.
                msg.MessageHandler?.ProcessEventHandler(msg);
            }

            _log.LogInformation("Exit ProcessMessage");
        }

    }
}
