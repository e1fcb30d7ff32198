/*
 * Runs one dedicated thread that drains a blocking queue of messages, calling the handler carried
 * by each message. While the SIP timer flag is set, the same thread also calls the handler
 * registered for SipTimer on every pass. The Send*Event methods wrap an event in a message tagged
 * with an id and attach the handler registered for that id. They enqueue the message only if such
 * a handler exists, so RegisterMessageHandler must run first or those events are dropped. The
 * thread starts in the constructor, and StopThread ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

namespace welvorix.avalonia.Services
{
    public class BackgroundService : IBackgroundService
    {
        private Thread _serviceThread;
        private BlockingCollection<ConcurrentMessage> _messageQueue;
        private bool _started;
        /// <summary>
        /// Written by the Start/StopResipTimer callers and read by the service thread on every
        /// pass, hence volatile.
        /// </summary>
        private volatile bool _sipTimerRunning;
        /// <summary>
        /// Maps each message id to one handler. RegisterMessageHandler fills it, and the Send*
        /// methods and the loop read it.
        /// </summary>
        private Dictionary<ConcurrentMessage.MessageId, IConcurrentMessageHandler> _messagehandlerMap;
        private ILogger<BackgroundService> _log;
        private ISettingsService _settingsService;
        private IStringResource _stringResource;
        private INativeLogger _nativeLogger;
        /// <summary>
        /// How long each TryTake waits for a message. With an empty queue the loop wakes every 10
        /// ms, so SIP polling runs about 100 times a second when idle, and once after each message
        /// when busy.
        /// </summary>
        private int TIME_INTERVAL_IN_MILLISECONDS = 10;
       
        public BackgroundService(ISettingsService settingsService, IStringResource stringResource, ILogger<BackgroundService> log, INativeLogger nativeLogger)
        {
            nativeLogger.LogInfo("BackgroundService ...constuctor");

            _settingsService = settingsService;
            _stringResource = stringResource;
            _nativeLogger = nativeLogger;
            nativeLogger.LogInfo("BackgroundService ...starting  thread");
            _serviceThread = new Thread(ServiceRunner);
            _serviceThread.Priority = ThreadPriority.Normal;
            _messageQueue = new BlockingCollection<ConcurrentMessage>(new ConcurrentQueue<ConcurrentMessage>());
            _messagehandlerMap = new Dictionary<ConcurrentMessage.MessageId, IConcurrentMessageHandler>();
            _log = log;
           // _log must already be assigned here because the loop logs through it when it exits.
           StartThread();
            nativeLogger.LogInfo("BackgroundService ...started  thread");
        }
        public void EnsureDefaults()
        {
            _nativeLogger.LogInfo("BackgroundService.EnsureDefaults: checking Config/Preferences");
            // Only an empty Config is replaced. A null Config gives null == 0, which is false, so
            // it is left untouched. The same holds for UserPreferences below.
            if (_settingsService.Config?.Count == 0)
            {
                var cfg = new Config();
                _settingsService.UpdateConfig(cfg);
                _nativeLogger.LogInfo("BackgroundService.EnsureDefaults: created default Config");
            }

            if (_settingsService.UserPreferences?.Count == 0)
            {
                var prefs = new Preferences(_stringResource);
                _settingsService.UpdatePreferences(prefs);
                _nativeLogger.LogInfo("BackgroundService.EnsureDefaults: created default Preferences");
            }
        }
        /// <summary>
        /// Dictionary.Add throws on an id that is already registered, so each id can have only one
        /// handler. If a later id throws, the earlier ids of the same call stay registered.
        /// </summary>
        public void RegisterMessageHandler(ConcurrentMessage.MessageId[] messageIds, IConcurrentMessageHandler handler)
        {
            foreach (var msgId in messageIds)
            {
                _messagehandlerMap?.Add(msgId,handler);
            }
        }
        
        
        public void StartResipTimer()
        {
            _log.LogInformation("StartResipTimer — enabling SIP polling in ProcessMessage loop");
            _sipTimerRunning = true;
        }

        public void StopResipTimer()
        {
            _log.LogInformation("StopResipTimer — disabling SIP polling");
            _sipTimerRunning = false;
        }
        
        /// <summary>
        /// Thread entry point. If an exception escapes ProcessMessage, a fresh thread is scheduled
        /// 10 ms later, because a Thread object cannot be started twice.
        /// </summary>
        public void ServiceRunner(object? obj)
        {
            
            try
            {
                   ProcessMessage();

            }
            catch (Exception e) 
            {
                Console.WriteLine(e.ToString()); 
                _ = Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(10));
                    _serviceThread = new Thread(ServiceRunner);
                    StartThread();
                });
            }
        }
        /// <summary>
        /// Sets _started before Start so the new thread's loop condition is already true when it
        /// begins.
        /// </summary>
        public void StartThread()
        {
            _started = true;
            _serviceThread.Start(this);
     
        }
        
        /// <summary>
        /// Clearing _started ends the loop after its current pass, which takes at most one 10 ms
        /// wait when idle. The dummy connection event is queued only if a Connection handler is
        /// registered. Join waits at most 1 s and does not report whether the thread ended.
        /// </summary>
        public void StopThread()
        {
            _log.LogInformation("StopThread");
            _started = false;
            var ev = new DummyEvent();
            SendConnectionEvent(ev);      
            _serviceThread.Join(1000);             
        }

        /// <summary>
        /// The queue is unbounded, so Add does not block the caller.
        /// </summary>
        public void SendMessage(ConcurrentMessage msg)
        {  
               _messageQueue.Add(msg);                 
        }

        /// <summary>
        /// Unlike the other Send* methods, this one checks the map for null. With no registered
        /// Connection handler the event is silently dropped.
        /// </summary>
        public void SendConnectionEvent(WelvoRixEvent ev)
        {
            ConcurrentMessage msg = new ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = ConcurrentMessage.MessageId.Connection;
            if (_messagehandlerMap == null) return;
            IConcurrentMessageHandler? handler;
            if (_messagehandlerMap.TryGetValue(msg.MessageIdentifier, out handler))
            {
                msg.MessageHandler = handler;
                SendMessage(msg);
            }
        }
        public void SendRegistrationEvent(WelvoRixEvent ev)
        {
            ConcurrentMessage msg = new ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = ConcurrentMessage.MessageId.Registration;
            if (_messagehandlerMap!.TryGetValue(msg.MessageIdentifier, out var handler))
            {
                msg.MessageHandler = handler;
                SendMessage(msg);
            }
        }
        public void SendTunnelEvent(WelvoRixEvent ev)
        {
            ConcurrentMessage msg = new ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = ConcurrentMessage.MessageId.Tunnel;
            if (_messagehandlerMap!.TryGetValue(msg.MessageIdentifier, out var handler))
            {
                msg.MessageHandler = handler;
                SendMessage(msg);
            }
        }
        public void SendControlEvent(WelvoRixEvent ev)
        {
            ConcurrentMessage msg = new ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = ConcurrentMessage.MessageId.Control;
            if (_messagehandlerMap!.TryGetValue(msg.MessageIdentifier, out var handler))
            {
                msg.MessageHandler = handler;
                SendMessage(msg);
            }
        }
        public void SendCallEvent(WelvoRixEvent ev)
        {
            ConcurrentMessage msg = new ConcurrentMessage();
            msg.Event = ev;
            msg.MessageIdentifier = ConcurrentMessage.MessageId.Call;
            if (_messagehandlerMap!.TryGetValue(msg.MessageIdentifier, out var handler))
            {
                msg.MessageHandler = handler;
                SendMessage(msg);
            }
        }
        /// <summary>
        /// Runs on the service thread until _started is cleared. Each pass takes at most one queued
        /// message and then does at most one SIP poll. Exceptions from either step are printed and
        /// the loop continues.
        /// </summary>
        public void ProcessMessage()
        {
            while (_started)
            {
                try
                {
                    // Always process queued messages (DB ops, UI events, etc.)
                    if (_messageQueue.TryTake(out var queueMsg, TimeSpan.FromMilliseconds(TIME_INTERVAL_IN_MILLISECONDS)))
                    {
                        // The handler is the one attached at send time, so a later re-registration
                        // does not affect messages already queued.
                        queueMsg?.MessageHandler?.ProcessEventHandler(queueMsg);
                    }

                    // SIP polling only while the SIP timer is running
                    if (_sipTimerRunning && _messagehandlerMap!.TryGetValue(ConcurrentMessage.MessageId.SipTimer, out var sipHandler))
                    {
                        // A fresh SipTimer message with no Event is built on every pass and
                        // handled directly, without going through the queue.
                        var sipMsg = new ConcurrentMessage();
                        sipMsg.MessageIdentifier = ConcurrentMessage.MessageId.SipTimer;
                        sipMsg.MessageHandler = sipHandler;
                        sipHandler.ProcessEventHandler(sipMsg);
                    }
                }
                catch (Exception ex)
                {
                    // Don't let a bad message kill the loop
                    Console.WriteLine($"[BackgroundService] ProcessMessage error (continuing): {ex.Message}");
                }
            }
            _log.LogInformation("Exit ProcessMessage");
        }

        /// <summary>
        /// Processes messages on a pool thread until stoppingToken is cancelled.
        /// </summary>
        public Task ProcessMessage(CancellationToken stoppingToken)
        {
            // Take blocks until a message arrives or the token is cancelled, and cancellation
            // throws OperationCanceledException, which ends the task as cancelled. If this runs
            // alongside the dedicated thread, both consume the same queue and each message goes to
            // whichever takes it first.
            return Task.Run(() =>
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    ConcurrentMessage msg = _messageQueue.Take(stoppingToken);
                    msg.MessageHandler?.ProcessEventHandler(msg);
                }
            }, stoppingToken);
        }

        /// <summary>
        /// Drains stale incoming-call events (RINGING/INCOMING_CALL_PENDING/INCOMING_CALL)
        /// from the background queue.
        /// Non-incoming events (e.g. NETWORK_CONNECTED) are left intact.
        /// </summary>
        public void FlushStaleBackgroundEvents()
        {
            // A zero timeout drains only what is queued now, without waiting. For example,
            // [NETWORK_CONNECTED, RINGING, X] becomes [NETWORK_CONNECTED, X]. The kept messages
            // are re-added at the tail, so anything enqueued during the flush ends up ahead of
            // them. Messages the service thread takes meanwhile are not filtered.
            var toRequeue = new List<ConcurrentMessage>();
            while (_messageQueue.TryTake(out var msg, TimeSpan.Zero))
            {
                // A message with no Event gives a null id, which matches none of the ids below, so
                // it is kept.
                var id = msg?.Event?.Id();
                if (id == EventId.INCOMING_CALL_PENDING || id == EventId.RINGING ||
                    id == EventId.INCOMING_CALL       || id == EventId.INCOMING_CALL_UPDATE ||
                    id == EventId.INCOMING_VIDEO_UPGRADE_REQUEST)
                {
                    _log.LogInformation($"FlushStaleBackgroundEvents: discarded {id}");
                    // intentionally discard
                }
                else
                {
                    toRequeue.Add(msg!);
                }
            }
            // Put non-incoming events back in order
            foreach (var msg in toRequeue)
                _messageQueue.Add(msg);
        }
    }
}
