/*
 * Stand-in for the native SIP/XMPP/media engine ("engine", libengine.so).
 *
 * The program P/Invokes a native library named "engine" (welvorix.business SipEngineNative,
 * MediaCore, MediaModuleNative; welvorix.services.windows WindowsMediaModuleNative). That engine is
 * not available here; this library exports the same functions with the same struct layouts
 * (welvorix.core: sequential, Pack=1, 1-byte bools, char* strings copied before the call returns)
 * so the managed code runs. It is not a SIP or XMPP stack: no packet leaves the machine and there
 * is no audio or video. It keeps the profiles, calls, messages and XMPP sessions it is handed and
 * answers each request with the callbacks the managed code expects. Callbacks fire only from
 * inside ProcessSIPStack (SIP) and ProcessXmppStack (XMPP); StartConnection calls timefunc(true)
 * at once, StopSIPConnection makes the next ProcessSIPStack call timefunc(false).
 *
 * Native call states (CallStateChanged s): 0-17 as CallDisplayState (IDLE, ALERTING, RINGING,
 * ACCEPTING, OTHERPROGRESS, ESTABLISHED=5, LOCALHOLD=6, REMOTEHOLD=7, INACTIVE, INCOMINGCALL=9,
 * REJECTING=10, CALL_ENDING=11, CALL_ENDED=12, REFERRING=13, REFER_PROGRESSING, REFERRED=15,
 * REFER_FAILED, FORWARDING=17), 18 = DONTCARE, 19 = REPLACEDCALL, 20 = CALLING.
 *   MakeNativeOutgoingCall  -> 20 (code 100); alert 1 (180, localring) and 1 (180): it rings
 *   SendProvisionalResponse -> 9 (180) for an incoming call
 *   AnswerCall -> 5 (200)      HoldCall -> 6 (200)      UnHoldCall -> 5 (200)
 *   MergeCall -> 5 (200) about 200 ms later (a re-INVITE's round trip) for each call held by us (6):
 *                they join the merged call
 *   EndCall -> 11, 12 (200; 487 if not yet answered)    CancelCall -> 12 (487)
 *   DeclineCall -> 10, 12 (603)   ForwardCall -> 17, 12 (302)   ReferCall -> 13 (202), 15 (200)
 *   RegisterProfile / ReRegisterProfile -> success(profile, 200), or fail(profile, code) after regfail
 *   UnregisterProfile / UnregisterTerminateProfile -> removereg(profile, 200)
 *   SendSMSMessage returns a handle (1, 2, ...) -> msgSuccess(handle, 200), or msgFail after smsfail
 *   SendPushConnect -> pushConnectSuccess
 *   XmppConnect -> connected(id)   XmppDisconnect(All) -> disconnected(id, 0)
 *   XmppRequestRoster -> rosterComplete
 *   XmppJoinRoom -> roomJoined, roomCreated (a room not joined before: the server made it),
 *                   roomOccupant(nick, show 0, affiliation 3): the joiner owns the room
 *   XmppLeaveRoom -> roomOccupant(nick, show 5: unavailable, affiliation 3), roomLeft
 *   XmppQueryJoinedRooms -> roomJoined for each room the profile is in (disconnecting leaves them)
 *   XmppAddContact -> rosterItem(sub 1, to)   XmppRespondSubscription accepted -> rosterItem(sub 2, from)
 *   XmppQueryMam -> mamComplete(id, 1)   XmppSendMessage2/XmppSendGroupMessage2 -> id "standin-<n>"
 * Devices: 2 playout, 2 recording devices and 1 camera with fixed names. Call recording writes
 * silent raw PCM (16 kHz, 16 bit, mono) for the recorded time to the file name with "wav" -> "out".
 *
 * Control channel (what the far end does): set WELVORIX_ENGINE_CONTROL to a UDP port (or
 * 127.0.0.1:port); the library binds 127.0.0.1:port and reads one command per line, polled without
 * blocking inside ProcessSIPStack/ProcessXmppStack. Each datagram gets an answer datagram
 * "ok ..." or "err ...". [callid] may be left out: the newest call is meant. Commands:
 *   answer [callid]            far end answers an outgoing call        -> 5 (200)
 *   reject [callid] [code]     far end rejects an outgoing call        -> 12 (code, default 486)
 *   hangup [callid]            far end hangs up                        -> 12 (200; unanswered
 *                              incoming call: 487 and MissedCallNotification)
 *   hold [callid] / resume [callid]   far end holds / resumes          -> 7 / 5
 *   incoming <from> [display name]    a call comes in                  -> IncomingCallReceived;
 *                              answer "ok <callid>"
 *   sms <from> <text>          a SIP MESSAGE comes in                  -> textfunc
 *   smsfail [code]             the next SendSMSMessage fails           -> msgFail(handle, code=404)
 *   regfail <profile> [code]   registration fails (now and until regok) -> fail(profile, code=403)
 *   regok <profile>            registration works again                -> success(profile, 200)
 *   chat <from-jid> <text>     an XMPP chat message comes in           -> incomingMessage
 *   groupchat <room> <nick> <text>   a room message comes in           -> groupMessage
 *   presence <jid> <show> [status]   a buddy's presence (show 0-5)  -> presence
 *   subscribe <jid>            a buddy asks to see our presence        -> subscriptionRequest
 *   mwi <new> <old>            voicemail waiting (new 0: none)         -> notifyfunc
 *   list                       answer lists profiles, calls, sent SMS and chat messages
 * For example:  echo "incoming 1001 Alice" > /dev/udp/127.0.0.1/5099   (bash), or
 *               echo answer | nc -u -w1 127.0.0.1 5099
 * The library reads the variable with getenv, so in-process tests set it with libc setenv.
 */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pthread.h>
#include <time.h>
#include <errno.h>
#include <unistd.h>
#include <sys/socket.h>
#include <netinet/in.h>
#include <arpa/inet.h>

#define EXPORT __attribute__((visibility("default")))
#define PACKED __attribute__((packed))

/* ---- structs of welvorix.core (Pack = 1) ---- */

typedef struct PACKED {
    char *dns1, *dns2, *useragent;
    bool forwardEnable;
    char *forwardNumber;
    bool verifytls, IPV6;
    int32_t sipport, defaultProfile, videoQuality;
    bool videoEnable;
    char *remoteip;
    bool enableSipLog;
} InteropSettings;

typedef struct PACKED {
    bool active;
    char *AccountName, *Username, *Password, *Domain, *Subdomain, *Displayname, *Authuser, *Proxy,
         *VoicemailNo;
    bool IncomingCalls, EnableUdpKeepalives;
    char *StunServer, *ForwardTo;
    bool SubscribeMWI, ProxyRequireNortel, OutboundEnabled;
    char *OutboundDomain;
    int32_t RTPPortStart, RTPPortEnd, SipPort, LocalSipPort, PushSipPort, RegExpiry, UdpInterval;
    char *balanceCheck, *balanceUrl;
    bool EnableSipVideo, OfferSipVideo, AutoSendVideo, AutoSpeakerOn, EnableSipSMS, EnableTunnel;
    char *TunnelIP;
    bool NAT64, PushSingleRegister, PushSynchRegister;
    char *CallerId;
    bool AccountEnabled, privateip, blockregpushcall, ignoreDisplayName;
    char *DTMFMode, *Transport, *OutboundTransport, *EncryptAudio, *IPVersion, *IncomingCallerId,
         *CallerIdMethod, *SipTraversal, *StaticIP;
    int32_t rinst, registerCseq, ProfileId;
    char *RInstance, *RegCallId, *RegFromTag;
    bool GlobalIP, GlobalIP3g, StunEnabled, Stun3GEnabled, ProxyRequire;
    char *ProvisionUsername, *ProvisionPassword, *Aor, *audiocodecs, *videocodecs, *pushserverip,
         *sipinstance;
} InteropProfile;

typedef struct PACKED {
    bool active;
    char *AccountName, *Jid, *Password, *Domain, *Resource, *DisplayName, *Server;
    int32_t Port, ProfileId;
    bool UseTLS, VerifyCert;
    int32_t Priority;
} InteropXmppProfile;

typedef struct PACKED {
    const char *mText, *mRemoteAor, *mRemoteUser, *mRemoteDisplayName, *mLocalAor, *mLocalUser,
               *mLocalDisplayName, *mContentType;
} InteropTextMessageInfo;

typedef struct PACKED {
    int32_t width, height, render_rate, network_frame_rate, callId;
} InteropVideoStats;

typedef struct PACKED {
    int32_t valid, callId, mediaType;
    int64_t txPackets, rxPackets, txBytes, rxBytes, txLoss, rxLoss, txDiscard, rxDiscard;
    int32_t txJitterMs, rxJitterMs, rttMs;
    char codecName[64], localRtpAddress[128], remoteRtpAddress[128];
} InteropCallStats;

typedef struct PACKED {
    const char *ReceivedUniqueId, *ReceivedDeviceName, *UniqueId, *DeviceName;
    bool DefaultDevice;
} WindowsDeviceInfo;

typedef void (*LogSipMessageFn)(const char *msg);
typedef void (*ResipTimerFn)(bool start);
typedef void (*IncomingTextFn)(int handle, InteropTextMessageInfo *info, int profile);
typedef void (*IncomingNotifyFn)(bool showMail, const char *newmsg, const char *oldmsg,
                                 const char *vmuri, int profile);
typedef void (*RegisterFn)(int profile, int code);
typedef void (*MessageFn)(int handle, int code);
typedef void (*VoidFn)(void);
typedef void (*DeviceChangedFn)(void);

typedef struct PACKED {
    char *name;
    RegisterFn success, reregister, registerretry, fail, removereg;
    void (*incomingBLF)(const char *, const char *, const char *, const char *, const char *,
                        const char *);
    void (*incomingBLFError)(const char *user, int statusCode);
    void (*incomingPresence)(const char *entity, const char *status, const char *note,
                             const char *activity);
    void (*incomingPresenceError)(const char *user, int statusCode);
    VoidFn pushConnectSuccess, pushConnectFailure;
    void (*setPushProfile)(int real, int pp);
} Callbacks;

typedef struct PACKED {
    char *name;
    MessageFn msgSuccess, msgFail;
} MessageCallbacks;

typedef struct PACKED {
    char *name;
    void (*CallStateChanged)(int s, bool videoactive, bool sendingVideo, int callId, int code);
    void (*CallStateChangedAlert)(const char *called, const char *disp, int s, int callId,
                                  int statusCode, bool localring);
    void (*ForkedCallReceived)(int existingCall, int relatedCall);
    void (*IncomingCallReceived)(const char *remoteAor, const char *remoteUser,
                                 const char *displayName, int profile, int callId, bool pushcall,
                                 const char *callIdtag, bool useVideo);
    void (*UpdateCallerId)(const char *, const char *, const char *, int profile, int callId);
    void (*ReferReceived)(const char *, const char *, const char *, int callId, int profile,
                          int origcallId);
    void (*CodecsRecvObserver)(const char *codec, int callId, int rate);
    void (*CodecsSendObserver)(const char *codec, int callId, int rate);
    void (*MissedCallNotification)(const char *callIdTag, int profile);
    void (*ClearMissedCall)(const char *callIdTag, int profile);
    void (*DeviceRegistered)(const char *aor, int profileId);
    void (*DeviceUnregistered)(const char *aor, int profileId);
    void (*IncomingCallCancelled)(const char *callIdTag, int profile);
} CallCallbacks;

typedef struct PACKED {
    char *name;
    void (*connected)(int id);
    void (*disconnected)(int id, int errorCode);
    void (*incomingMessage)(int id, const char *fromJid, const char *body, const char *messageId,
                            const char *threadId, const char *serverStanzaId);
    void (*messageReceipt)(int id, const char *fromJid, const char *messageId);
    void (*chatState)(int id, const char *fromJid, int state);
    void (*presence)(int id, const char *fromJid, int show, const char *status);
    void (*rosterItem)(int id, const char *jid, const char *name, const char *group, int sub);
    void (*rosterComplete)(int id);
    void (*groupMessage)(int id, const char *roomJid, const char *fromNick, const char *body,
                         const char *messageId, const char *timestamp);
    void (*roomJoined)(int id, const char *roomJid);
    void (*roomLeft)(int id, const char *roomJid);
    void *roomOccupant, *roomDiscovered, *chatMarker, *mamMessage;
    void (*mamComplete)(int id, int complete);
    void *uploadSlot, *vcard, *subscriptionRequest, *messageReaction, *fileOffer, *roomCreated,
         *roomInvitation;
} XmppCallbacks;

/* ---- the engine's tables ---- */

enum { ST_ALERTING = 1, ST_ESTABLISHED = 5, ST_LOCALHOLD = 6, ST_REMOTEHOLD = 7,
       ST_INCOMINGCALL = 9, ST_REJECTING = 10, ST_CALL_ENDING = 11, ST_CALL_ENDED = 12,
       ST_REFERRING = 13, ST_REFERRED = 15, ST_FORWARDING = 17, ST_CALLING = 20 };

enum { EV_TIMER, EV_REG, EV_CALLSTATE, EV_CALLALERT, EV_INCOMINGCALL, EV_MISSED, EV_TEXT,
       EV_MSGRESULT, EV_PUSHCONNECT, EV_XCONNECTED, EV_XDISCONNECTED, EV_XMESSAGE, EV_XGROUP,
       EV_XROSTERDONE, EV_XROOMJOINED, EV_XROOMLEFT, EV_XMAMDONE, EV_XPRESENCE, EV_XSUBREQ,
       EV_XOCCUPANT, EV_NOTIFY, EV_XROSTERITEM, EV_XROOMCREATED };
enum { REG_SUCCESS, REG_FAIL, REG_REMOVE };

typedef struct event {
    int kind, i[4];
    bool b;
    char *s[8];
    struct event *next;
} event;

#define MAXP 32
#define MAXC 64
#define MAXM 16
#define MAXR 32

typedef struct { bool used, registered; int id, regfail; char *user, *domain, *display, *aor; } profile;
typedef struct {
    bool used, incoming, answered;
    int id, state, profile;
    char *remote, *tag, *recfile;
    struct timespec recstart;
    bool recording;
    long merge_due;            /* now_ms() when a merge takes the call off hold; 0: none */
    long seq;
} call;
typedef struct { bool used, connected; int id; char *jid; } xprofile;
typedef struct { bool used, joined; int profile; char *jid, *nick; } room;

typedef struct engine {
    pthread_mutex_t lock;
    LogSipMessageFn logfunc;
    ResipTimerFn timefunc;
    IncomingTextFn textfunc;
    IncomingNotifyFn notifyfunc;
    Callbacks reg;
    MessageCallbacks msg;
    CallCallbacks calls;
    XmppCallbacks xmpp;
    profile profiles[MAXP];
    call callt[MAXC];
    xprofile xprofiles[MAXP];
    room rooms[MAXR];          /* rooms made on the "server", and whether a profile is in them */
    char *sent[MAXM];          /* last SIP messages and chat messages sent, "dest: text" */
    int nsent;
    int outgoing_profile, next_incoming, next_sms, next_text, next_stanza, smsfail;
    long callseq;
    int in_pump;
    bool dead;
    event *sipq, *xmppq;
} engine;

typedef struct { DeviceChangedFn changed; int playout, record, camera; } devmodule;

static char *sdup(const char *s) { return s ? strdup(s) : NULL; }
static void set(char **dst, const char *s) { free(*dst); *dst = sdup(s); }

static event *ev_new(int kind)
{
    event *ev = calloc(1, sizeof *ev);
    ev->kind = kind;
    return ev;
}

static void ev_push(event **q, event *ev)
{
    while (*q) q = &(*q)->next;
    *q = ev;
}

static void ev_free(event *ev)
{
    while (ev) {
        event *next = ev->next;
        for (int k = 0; k < 8; k++) free(ev->s[k]);
        free(ev);
        ev = next;
    }
}

static void q_reg(engine *e, int which, int profile, int code)
{
    event *ev = ev_new(EV_REG);
    ev->i[0] = which; ev->i[1] = profile; ev->i[2] = code;
    ev_push(&e->sipq, ev);
}

static void q_state(engine *e, int state, int callId, int code)
{
    event *ev = ev_new(EV_CALLSTATE);
    ev->i[0] = state; ev->i[1] = callId; ev->i[2] = code;
    ev_push(&e->sipq, ev);
}

static void q_x(engine *e, int kind, int id, int code, const char *s0)
{
    event *ev = ev_new(kind);
    ev->i[0] = id; ev->i[1] = code; ev->s[0] = sdup(s0);
    ev_push(&e->xmppq, ev);
}

static profile *find_profile(engine *e, int id)
{
    for (int k = 0; k < MAXP; k++)
        if (e->profiles[k].used && e->profiles[k].id == id) return &e->profiles[k];
    return NULL;
}

static call *find_call(engine *e, int id)
{
    for (int k = 0; k < MAXC; k++)
        if (e->callt[k].used && e->callt[k].id == id) return &e->callt[k];
    return NULL;
}

static call *newest_call(engine *e)
{
    call *best = NULL;
    for (int k = 0; k < MAXC; k++)
        if (e->callt[k].used && (!best || e->callt[k].seq > best->seq)) best = &e->callt[k];
    return best;
}

static call *add_call(engine *e, int id, bool incoming, const char *remote)
{
    for (int k = 0; k < MAXC; k++) {
        call *c = &e->callt[k];
        if (!c->used) {
            memset(c, 0, sizeof *c);
            c->used = true; c->id = id; c->incoming = incoming; c->remote = sdup(remote);
            c->profile = e->outgoing_profile; c->seq = ++e->callseq;
            return c;
        }
    }
    return NULL;
}

static void rec_flush(call *c);

static void drop_call(call *c)
{
    rec_flush(c);
    free(c->remote); free(c->tag); free(c->recfile);
    memset(c, 0, sizeof *c);
}

static xprofile *find_xprofile(engine *e, int id)
{
    for (int k = 0; k < MAXP; k++)
        if (e->xprofiles[k].used && e->xprofiles[k].id == id) return &e->xprofiles[k];
    return NULL;
}

static void keep_sent(engine *e, const char *dest, const char *text)
{
    char *line = malloc(strlen(dest ? dest : "") + strlen(text ? text : "") + 3);
    sprintf(line, "%s: %s", dest ? dest : "", text ? text : "");
    if (e->nsent == MAXM) {
        free(e->sent[0]);
        memmove(e->sent, e->sent + 1, (MAXM - 1) * sizeof(char *));
        e->nsent--;
    }
    e->sent[e->nsent++] = line;
}

/* "1001" -> user 1001, aor sip:1001@domain; "sip:1001@host" -> user 1001, aor as given */
static void split_from(const char *from, const char *domain, char **aor, char **user)
{
    const char *u = strncmp(from, "sip:", 4) == 0 ? from + 4 : from;
    const char *at = strchr(u, '@');
    *user = at ? strndup(u, at - u) : strdup(u);
    if (u != from || at) {
        *aor = malloc(strlen(u) + 5);
        sprintf(*aor, "sip:%s", u);
    } else {
        *aor = malloc(strlen(u) + strlen(domain ? domain : "127.0.0.1") + 6);
        sprintf(*aor, "sip:%s@%s", u, domain ? domain : "127.0.0.1");
    }
}

static long now_ms(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return now.tv_sec * 1000L + now.tv_nsec / 1000000;
}

/* ---- call recording: silent raw PCM, 16 kHz 16 bit mono ---- */

static void rec_flush(call *c)
{
    if (!c->recording || !c->recfile) return;
    c->recording = false;
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    double secs = (now.tv_sec - c->recstart.tv_sec) + (now.tv_nsec - c->recstart.tv_nsec) / 1e9;
    if (secs > 3600) secs = 3600;
    FILE *f = fopen(c->recfile, "ab");
    if (!f) return;
    static const char zero[3200];
    for (long n = (long)(secs * 10); n > 0; n--) fwrite(zero, 1, sizeof zero, f); /* 0.1 s each */
    fclose(f);
}

/* ---- control channel ---- */

static pthread_mutex_t ctl_lock = PTHREAD_MUTEX_INITIALIZER;
static int ctl_fd = -1;
static char ctl_tried[64];

static void ctl_open(engine *e)
{
    const char *v = getenv("WELVORIX_ENGINE_CONTROL");
    if (ctl_fd >= 0 || !v || !*v || strcmp(v, ctl_tried) == 0) return;
    snprintf(ctl_tried, sizeof ctl_tried, "%s", v);
    const char *colon = strrchr(v, ':');
    int port = atoi(colon ? colon + 1 : v);
    int fd = socket(AF_INET, SOCK_DGRAM | SOCK_NONBLOCK | SOCK_CLOEXEC, 0);
    struct sockaddr_in a = { .sin_family = AF_INET, .sin_port = htons(port) };
    a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    if (fd < 0 || port <= 0 || bind(fd, (struct sockaddr *)&a, sizeof a) != 0) {
        if (e->logfunc) e->logfunc("engine stand-in: cannot bind control channel");
        if (fd >= 0) close(fd);
        return;
    }
    ctl_fd = fd;
}

static char *next_tok(char **p)
{
    while (**p == ' ' || **p == '\t') (*p)++;
    if (!**p) return NULL;
    char *t = *p;
    while (**p && **p != ' ' && **p != '\t') (*p)++;
    if (**p) *(*p)++ = 0;
    return t;
}

static bool is_num(const char *t)
{
    if (!t || !*t) return false;
    for (const char *c = (*t == '-') ? t + 1 : t; *c; c++) if (*c < '0' || *c > '9') return false;
    return true;
}

/* takes [callid] if the next token names a live call, else the newest call */
static call *pick_call(engine *e, char **p)
{
    char *t = *p;
    while (*t == ' ' || *t == '\t') t++;
    char *end = t;
    while (*end >= '0' && *end <= '9') end++;
    if (end > t && (*end == 0 || *end == ' ' || *end == '\t')) {
        call *c = find_call(e, atoi(t));
        if (c) { *p = end; return c; }
    }
    return newest_call(e);
}

static int first_profile(engine *e)
{
    if (find_profile(e, e->outgoing_profile)) return e->outgoing_profile;
    for (int k = 0; k < MAXP; k++) if (e->profiles[k].used) return e->profiles[k].id;
    return -1;
}

static void command(engine *e, char *line, char *out, size_t outlen)
{
    char *p = line, *cmd = next_tok(&p);
    snprintf(out, outlen, "ok");
    if (!cmd) { snprintf(out, outlen, "err empty"); return; }
    if (e->logfunc) {
        char buf[300];
        snprintf(buf, sizeof buf, "engine stand-in control: %s %s", cmd, p);
        e->logfunc(buf);
    }
    if (!strcmp(cmd, "answer") || !strcmp(cmd, "reject") || !strcmp(cmd, "hangup") ||
        !strcmp(cmd, "hold") || !strcmp(cmd, "resume")) {
        call *c = pick_call(e, &p);
        if (!c) { snprintf(out, outlen, "err no call"); return; }
        char *t = next_tok(&p);
        int id = c->id;
        if (!strcmp(cmd, "answer")) {
            c->state = ST_ESTABLISHED; c->answered = true;
            q_state(e, ST_ESTABLISHED, id, 200);
        } else if (!strcmp(cmd, "hold")) {
            c->state = ST_REMOTEHOLD;
            q_state(e, ST_REMOTEHOLD, id, 200);
        } else if (!strcmp(cmd, "resume")) {
            c->state = ST_ESTABLISHED;
            q_state(e, ST_ESTABLISHED, id, 200);
        } else if (!strcmp(cmd, "reject")) {
            q_state(e, ST_CALL_ENDED, id, is_num(t) ? atoi(t) : 486);
            drop_call(c);
        } else {
            if (c->incoming && !c->answered) {
                q_state(e, ST_CALL_ENDED, id, 487);
                event *ev = ev_new(EV_MISSED);
                ev->s[0] = sdup(c->tag); ev->i[0] = c->profile;
                ev_push(&e->sipq, ev);
            } else
                q_state(e, ST_CALL_ENDED, id, 200);
            drop_call(c);
        }
        snprintf(out, outlen, "ok %d", id);
    } else if (!strcmp(cmd, "incoming") || !strcmp(cmd, "sms")) {
        char *from = next_tok(&p);
        int prof = first_profile(e);
        profile *pr = find_profile(e, prof);
        if (!from) { snprintf(out, outlen, "err usage: %s <from> ...", cmd); return; }
        if (!pr) { snprintf(out, outlen, "err no profile"); return; }
        while (*p == ' ') p++;
        char *aor, *user;
        split_from(from, pr->domain, &aor, &user);
        if (!strcmp(cmd, "incoming")) {
            int id = e->next_incoming++;
            call *c = add_call(e, id, true, aor);
            if (!c) { free(aor); free(user); snprintf(out, outlen, "err too many calls"); return; }
            c->profile = prof;
            char tag[48];
            snprintf(tag, sizeof tag, "standin-%d-%ld", id, (long)time(NULL));
            c->tag = strdup(tag);
            event *ev = ev_new(EV_INCOMINGCALL);
            ev->s[0] = aor; ev->s[1] = user; ev->s[2] = strdup(p); ev->s[3] = strdup(tag);
            ev->i[0] = prof; ev->i[1] = id;
            ev_push(&e->sipq, ev);
            snprintf(out, outlen, "ok %d", id);
        } else {
            event *ev = ev_new(EV_TEXT);
            ev->s[0] = strdup(p); ev->s[1] = aor; ev->s[2] = user; ev->s[3] = strdup("");
            ev->s[4] = sdup(pr->aor); ev->s[5] = sdup(pr->user); ev->s[6] = sdup(pr->display);
            ev->s[7] = strdup("text/plain");
            ev->i[0] = ++e->next_text; ev->i[1] = prof;
            ev_push(&e->sipq, ev);
            snprintf(out, outlen, "ok %d", ev->i[0]);
        }
    } else if (!strcmp(cmd, "smsfail")) {
        char *t = next_tok(&p);
        e->smsfail = is_num(t) ? atoi(t) : 404;
    } else if (!strcmp(cmd, "regfail") || !strcmp(cmd, "regok")) {
        char *t = next_tok(&p), *c = next_tok(&p);
        profile *pr = is_num(t) ? find_profile(e, atoi(t)) : NULL;
        if (!pr) { snprintf(out, outlen, "err no such profile"); return; }
        if (!strcmp(cmd, "regfail")) {
            pr->regfail = is_num(c) ? atoi(c) : 403;
            pr->registered = false;
            q_reg(e, REG_FAIL, pr->id, pr->regfail);
        } else {
            pr->regfail = 0;
            pr->registered = true;
            q_reg(e, REG_SUCCESS, pr->id, 200);
        }
    } else if (!strcmp(cmd, "chat") || !strcmp(cmd, "groupchat")) {
        xprofile *x = NULL;
        for (int k = 0; k < MAXP && !x; k++)
            if (e->xprofiles[k].used && e->xprofiles[k].connected) x = &e->xprofiles[k];
        char *from = next_tok(&p), *nick = !strcmp(cmd, "groupchat") ? next_tok(&p) : NULL;
        if (!from || (!strcmp(cmd, "groupchat") && !nick)) { snprintf(out, outlen, "err usage"); return; }
        if (!x) { snprintf(out, outlen, "err no connected xmpp profile"); return; }
        while (*p == ' ') p++;
        char id[40], sid[40];
        int n = ++e->next_stanza;
        snprintf(id, sizeof id, "standin-in-%d", n);
        snprintf(sid, sizeof sid, "standin-srv-%d", n);
        event *ev = ev_new(nick ? EV_XGROUP : EV_XMESSAGE);
        ev->i[0] = x->id;
        ev->s[0] = strdup(from);
        if (nick) {
            time_t now = time(NULL);
            char ts[32];
            strftime(ts, sizeof ts, "%Y-%m-%dT%H:%M:%SZ", gmtime(&now));
            ev->s[1] = strdup(nick); ev->s[2] = strdup(p); ev->s[3] = strdup(id); ev->s[4] = strdup(ts);
        } else {
            ev->s[1] = strdup(p); ev->s[2] = strdup(id); ev->s[3] = strdup(""); ev->s[4] = strdup(sid);
        }
        ev_push(&e->xmppq, ev);
        snprintf(out, outlen, "ok %s", id);
    } else if (!strcmp(cmd, "presence") || !strcmp(cmd, "subscribe")) {
        xprofile *x = NULL;
        for (int k = 0; k < MAXP && !x; k++)
            if (e->xprofiles[k].used && e->xprofiles[k].connected) x = &e->xprofiles[k];
        char *from = next_tok(&p), *show = !strcmp(cmd, "presence") ? next_tok(&p) : NULL;
        if (!from || (!strcmp(cmd, "presence") && !is_num(show))) { snprintf(out, outlen, "err usage"); return; }
        if (!x) { snprintf(out, outlen, "err no connected xmpp profile"); return; }
        while (*p == ' ') p++;
        event *ev = ev_new(show ? EV_XPRESENCE : EV_XSUBREQ);
        ev->i[0] = x->id; ev->s[0] = strdup(from);
        if (show) { ev->i[1] = atoi(show); ev->s[1] = strdup(p); }
        ev_push(&e->xmppq, ev);
    } else if (!strcmp(cmd, "mwi")) {
        char *nw = next_tok(&p), *old = next_tok(&p);
        profile *pr = find_profile(e, first_profile(e));
        if (!is_num(nw)) { snprintf(out, outlen, "err usage: mwi <new> <old>"); return; }
        if (!pr) { snprintf(out, outlen, "err no profile"); return; }
        event *ev = ev_new(EV_NOTIFY);
        ev->b = atoi(nw) > 0; ev->i[0] = pr->id;
        ev->s[0] = strdup(nw); ev->s[1] = strdup(is_num(old) ? old : "0"); ev->s[2] = sdup(pr->aor);
        ev_push(&e->sipq, ev);
    } else if (!strcmp(cmd, "list")) {
        size_t n = snprintf(out, outlen, "ok");
        for (int k = 0; k < MAXP && n < outlen; k++)
            if (e->profiles[k].used)
                n += snprintf(out + n, outlen - n, "\nprofile %d %s %s", e->profiles[k].id,
                              e->profiles[k].aor ? e->profiles[k].aor : "",
                              e->profiles[k].registered ? "registered" : "unregistered");
        for (int k = 0; k < MAXC && n < outlen; k++)
            if (e->callt[k].used)
                n += snprintf(out + n, outlen - n, "\ncall %d %s %s state %d", e->callt[k].id,
                              e->callt[k].incoming ? "in" : "out",
                              e->callt[k].remote ? e->callt[k].remote : "", e->callt[k].state);
        for (int k = 0; k < MAXP && n < outlen; k++)
            if (e->xprofiles[k].used)
                n += snprintf(out + n, outlen - n, "\nxmpp %d %s %s", e->xprofiles[k].id,
                              e->xprofiles[k].jid ? e->xprofiles[k].jid : "",
                              e->xprofiles[k].connected ? "connected" : "disconnected");
        for (int k = 0; k < e->nsent && n < outlen; k++)
            n += snprintf(out + n, outlen - n, "\nsent %s", e->sent[k]);
    } else
        snprintf(out, outlen, "err unknown command %s", cmd);
}

static void ctl_poll(engine *e)
{
    pthread_mutex_lock(&ctl_lock);
    ctl_open(e);
    for (;;) {
        char buf[2048], reply[4096];
        struct sockaddr_in from;
        socklen_t fl = sizeof from;
        ssize_t n = ctl_fd < 0 ? -1 : recvfrom(ctl_fd, buf, sizeof buf - 1, MSG_DONTWAIT,
                                               (struct sockaddr *)&from, &fl);
        if (n < 0) break;
        buf[n] = 0;
        reply[0] = 0;
        size_t used = 0;
        for (char *save = NULL, *line = strtok_r(buf, "\r\n", &save); line;
             line = strtok_r(NULL, "\r\n", &save)) {
            char one[2048];
            command(e, line, one, sizeof one);
            used += snprintf(reply + used, used < sizeof reply ? sizeof reply - used : 0, "%s%s",
                             used ? "\n" : "", one);
            if (used >= sizeof reply) used = sizeof reply - 1;
        }
        sendto(ctl_fd, reply, strlen(reply), MSG_DONTWAIT, (struct sockaddr *)&from, fl);
    }
    pthread_mutex_unlock(&ctl_lock);
}

/* ---- pumps ---- */

static void fire(event *ev, const engine *cb)
{
    const char *const *s = (const char *const *)ev->s;
    switch (ev->kind) {
    case EV_TIMER:
        if (cb->timefunc) cb->timefunc(ev->b);
        break;
    case EV_REG: {
        RegisterFn f = ev->i[0] == REG_SUCCESS ? cb->reg.success
                     : ev->i[0] == REG_FAIL ? cb->reg.fail : cb->reg.removereg;
        if (f) f(ev->i[1], ev->i[2]);
        break;
    }
    case EV_CALLSTATE:
        if (cb->calls.CallStateChanged) cb->calls.CallStateChanged(ev->i[0], false, false, ev->i[1], ev->i[2]);
        break;
    case EV_CALLALERT:
        if (cb->calls.CallStateChangedAlert)
            cb->calls.CallStateChangedAlert(s[0], s[1], ev->i[0], ev->i[1], ev->i[2], ev->b);
        break;
    case EV_INCOMINGCALL:
        if (cb->calls.IncomingCallReceived)
            cb->calls.IncomingCallReceived(s[0], s[1], s[2], ev->i[0], ev->i[1], false, s[3], false);
        break;
    case EV_MISSED:
        if (cb->calls.MissedCallNotification) cb->calls.MissedCallNotification(s[0], ev->i[0]);
        break;
    case EV_TEXT: {
        InteropTextMessageInfo info = { s[0], s[1], s[2], s[3], s[4], s[5], s[6], s[7] };
        if (cb->textfunc) cb->textfunc(ev->i[0], &info, ev->i[1]);
        break;
    }
    case EV_MSGRESULT: {
        MessageFn f = ev->b ? cb->msg.msgSuccess : cb->msg.msgFail;
        if (f) f(ev->i[0], ev->i[1]);
        break;
    }
    case EV_PUSHCONNECT:
        if (cb->reg.pushConnectSuccess) cb->reg.pushConnectSuccess();
        break;
    case EV_XCONNECTED:
        if (cb->xmpp.connected) cb->xmpp.connected(ev->i[0]);
        break;
    case EV_XDISCONNECTED:
        if (cb->xmpp.disconnected) cb->xmpp.disconnected(ev->i[0], ev->i[1]);
        break;
    case EV_XMESSAGE:
        if (cb->xmpp.incomingMessage) cb->xmpp.incomingMessage(ev->i[0], s[0], s[1], s[2], s[3], s[4]);
        break;
    case EV_XGROUP:
        if (cb->xmpp.groupMessage) cb->xmpp.groupMessage(ev->i[0], s[0], s[1], s[2], s[3], s[4]);
        break;
    case EV_XROSTERDONE:
        if (cb->xmpp.rosterComplete) cb->xmpp.rosterComplete(ev->i[0]);
        break;
    case EV_XROOMJOINED:
        if (cb->xmpp.roomJoined) cb->xmpp.roomJoined(ev->i[0], s[0]);
        break;
    case EV_XROOMLEFT:
        if (cb->xmpp.roomLeft) cb->xmpp.roomLeft(ev->i[0], s[0]);
        break;
    case EV_XMAMDONE:
        if (cb->xmpp.mamComplete) cb->xmpp.mamComplete(ev->i[0], 1);
        break;
    case EV_XPRESENCE:
        if (cb->xmpp.presence) cb->xmpp.presence(ev->i[0], s[0], ev->i[1], s[1]);
        break;
    case EV_XSUBREQ:
        if (cb->xmpp.subscriptionRequest)
            ((void (*)(int, const char *))cb->xmpp.subscriptionRequest)(ev->i[0], s[0]);
        break;
    case EV_XOCCUPANT:
        if (cb->xmpp.roomOccupant)
            ((void (*)(int, const char *, const char *, int, int))cb->xmpp.roomOccupant)(ev->i[0], s[0], s[1], ev->i[1], 3);
        break;
    case EV_XROOMCREATED:
        if (cb->xmpp.roomCreated) ((void (*)(int, const char *))cb->xmpp.roomCreated)(ev->i[0], s[0]);
        break;
    case EV_XROSTERITEM:
        if (cb->xmpp.rosterItem) cb->xmpp.rosterItem(ev->i[0], s[0], s[1], s[2], ev->i[1]);
        break;
    case EV_NOTIFY:
        if (cb->notifyfunc) cb->notifyfunc(ev->b, s[0], s[1], s[2], ev->i[0]);
        break;
    }
}

static void free_engine(engine *e);

/* Fires the queued events without holding the lock, so a callback may call back into the
 * engine (events it queues fire on the next pump) or destroy it (freed when the pump ends). */
static void pump(engine *e, bool xmpp)
{
    if (!e) return;
    pthread_mutex_lock(&e->lock);
    if (e->in_pump || e->dead) { pthread_mutex_unlock(&e->lock); return; }
    e->in_pump = 1;
    ctl_poll(e);
    for (int k = 0; k < MAXC && !xmpp; k++) {
        call *c = &e->callt[k];
        if (c->used && c->merge_due && now_ms() >= c->merge_due) {
            c->merge_due = 0; c->state = ST_ESTABLISHED;
            q_state(e, ST_ESTABLISHED, c->id, 200);
        }
    }
    event **q = xmpp ? &e->xmppq : &e->sipq, *list = *q;
    *q = NULL;
    pthread_mutex_unlock(&e->lock);

    while (list) {
        event *ev = list;
        list = ev->next;
        ev->next = NULL;
        pthread_mutex_lock(&e->lock);
        bool dead = e->dead;
        engine cb;
        cb.timefunc = e->timefunc; cb.textfunc = e->textfunc; cb.notifyfunc = e->notifyfunc;
        cb.reg = e->reg; cb.msg = e->msg; cb.calls = e->calls; cb.xmpp = e->xmpp;
        pthread_mutex_unlock(&e->lock);
        if (!dead) fire(ev, &cb);
        ev_free(ev);
    }

    pthread_mutex_lock(&e->lock);
    e->in_pump = 0;
    bool dead = e->dead;
    pthread_mutex_unlock(&e->lock);
    if (dead) free_engine(e);
}

/* ---- media core and device module ---- */

EXPORT void *CreateMediaCore(void) { return calloc(1, 16); }
EXPORT void DestroyMediaCore(void *p) { free(p); }

EXPORT void *CreateMediaDeviceModule(void *mediacore, DeviceChangedFn changed)
{
    (void)mediacore;
    devmodule *d = calloc(1, sizeof *d);
    d->changed = changed;
    return d;
}
EXPORT void DestroyMediaDeviceModule(void *p) { free(p); }

static const char *const playout_names[] = { "Stand-in Speakers", "Stand-in Headset" };
static const char *const record_names[] = { "Stand-in Microphone", "Stand-in Headset Microphone" };
static const char *const camera_names[] = { "Stand-in Camera" };
static const char *const playout_ids[] = { "standin-playout-0", "standin-playout-1" };
static const char *const record_ids[] = { "standin-record-0", "standin-record-1" };
static const char *const camera_ids[] = { "standin-camera-0" };

EXPORT int NumPlayoutDevices(void *p) { (void)p; return 2; }
EXPORT int NumRecordDevices(void *p) { (void)p; return 2; }
EXPORT int NumCameraDevices(void *p) { (void)p; return 1; }
EXPORT void SetTestLocalRenderer(void *p, void *window, int w, int h) { (void)p; (void)window; (void)w; (void)h; }

static void device_info(WindowsDeviceInfo *info, int index, int count, const char *const *names,
                        const char *const *ids)
{
    if (!info || index < 0 || index >= count) return;
    info->ReceivedUniqueId = info->UniqueId = ids[index];
    info->ReceivedDeviceName = info->DeviceName = names[index];
    info->DefaultDevice = index == 0;
}

EXPORT void PlayoutDeviceName(void *p, int i, WindowsDeviceInfo *info) { (void)p; device_info(info, i, 2, playout_names, playout_ids); }
EXPORT void RecordingDeviceName(void *p, int i, WindowsDeviceInfo *info) { (void)p; device_info(info, i, 2, record_names, record_ids); }
EXPORT void CameraDeviceName(void *p, int i, WindowsDeviceInfo *info) { (void)p; device_info(info, i, 1, camera_names, camera_ids); }
EXPORT void SetPlayoutDevice(void *p, int i) { if (p) ((devmodule *)p)->playout = i; }
EXPORT void SetRecordingDevice(void *p, int i) { if (p) ((devmodule *)p)->record = i; }
EXPORT void SetAudioDevices(void *p, int capture, int playout) { SetRecordingDevice(p, capture); SetPlayoutDevice(p, playout); }
EXPORT void SetCameraDevice(void *p, int quality, int i) { (void)quality; if (p) ((devmodule *)p)->camera = i; }

/* ---- engine life and SIP connection ---- */

static char *sip_log_path;

EXPORT void SetSipLogPath(const char *path) { set(&sip_log_path, path); }

EXPORT void *CreateEngine(void *mediacore, void *deviceModule, LogSipMessageFn logfunc, InteropSettings settings)
{
    (void)mediacore; (void)deviceModule; (void)settings;
    engine *e = calloc(1, sizeof *e);
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&e->lock, &a);
    pthread_mutexattr_destroy(&a);
    e->logfunc = logfunc;
    e->next_incoming = 1000000000; /* above the managed side's outgoing ids (Random.Next(999999999)) */
    return e;
}

static void free_engine(engine *e)
{
    for (int k = 0; k < MAXP; k++) {
        profile *p = &e->profiles[k];
        free(p->user); free(p->domain); free(p->display); free(p->aor);
        free(e->xprofiles[k].jid);
    }
    for (int k = 0; k < MAXR; k++) { free(e->rooms[k].jid); free(e->rooms[k].nick); }
    for (int k = 0; k < MAXC; k++) if (e->callt[k].used) drop_call(&e->callt[k]);
    for (int k = 0; k < e->nsent; k++) free(e->sent[k]);
    ev_free(e->sipq);
    ev_free(e->xmppq);
    pthread_mutex_destroy(&e->lock);
    free(e);
}

EXPORT void DestroyEngine(engine *e)
{
    if (!e) return;
    pthread_mutex_lock(&e->lock);
    bool busy = e->in_pump;
    e->dead = true;
    pthread_mutex_unlock(&e->lock);
    if (!busy) free_engine(e);
}

EXPORT bool StartConnection(engine *e, ResipTimerFn timefunc, Callbacks registercallbacks,
                            IncomingTextFn textfunc, MessageCallbacks msgCallbacks,
                            IncomingNotifyFn notifyfunc)
{
    pthread_mutex_lock(&e->lock);
    e->timefunc = timefunc; e->reg = registercallbacks; e->textfunc = textfunc;
    e->msg = msgCallbacks; e->notifyfunc = notifyfunc;
    e->reg.name = NULL; e->msg.name = NULL;
    pthread_mutex_unlock(&e->lock);
    if (timefunc) timefunc(true);
    return true;
}

EXPORT void StopSIPConnection(engine *e)
{
    pthread_mutex_lock(&e->lock);
    for (int k = 0; k < MAXP; k++) e->profiles[k].registered = false;
    event *ev = ev_new(EV_TIMER);
    ev->b = false;
    ev_push(&e->sipq, ev);
    pthread_mutex_unlock(&e->lock);
}

EXPORT void ProcessSIPStack(engine *e) { pump(e, false); }
EXPORT int QuerySipStack(engine *e, int param) { (void)e; (void)param; return 0; }
EXPORT void SetCallingCallbacks(engine *e, CallCallbacks c)
{
    pthread_mutex_lock(&e->lock);
    e->calls = c;
    e->calls.name = NULL;
    pthread_mutex_unlock(&e->lock);
}

/* ---- profiles and registration ---- */

static profile *store_profile(engine *e, const InteropProfile *p)
{
    profile *pr = find_profile(e, p->ProfileId);
    for (int k = 0; k < MAXP && !pr; k++)
        if (!e->profiles[k].used) { pr = &e->profiles[k]; memset(pr, 0, sizeof *pr); }
    if (!pr) return NULL;
    pr->used = true;
    pr->id = p->ProfileId;
    set(&pr->user, p->Username);
    set(&pr->domain, p->Domain);
    set(&pr->display, p->Displayname);
    if (p->Aor && *p->Aor)
        set(&pr->aor, p->Aor);
    else {
        char buf[512];
        snprintf(buf, sizeof buf, "sip:%s@%s", p->Username ? p->Username : "",
                 p->Domain ? p->Domain : "");
        set(&pr->aor, buf);
    }
    return pr;
}

EXPORT bool AddProfile(engine *e, InteropProfile p)
{
    pthread_mutex_lock(&e->lock);
    bool ok = store_profile(e, &p) != NULL;
    pthread_mutex_unlock(&e->lock);
    return ok;
}

static void do_register(engine *e, profile *pr)
{
    pr->registered = pr->regfail == 0;
    q_reg(e, pr->regfail ? REG_FAIL : REG_SUCCESS, pr->id, pr->regfail ? pr->regfail : 200);
}

EXPORT bool RegisterProfile(engine *e, InteropProfile p)
{
    pthread_mutex_lock(&e->lock);
    profile *pr = store_profile(e, &p);
    if (pr) do_register(e, pr);
    pthread_mutex_unlock(&e->lock);
    return pr != NULL;
}

EXPORT void ReRegisterProfile(engine *e, int id)
{
    pthread_mutex_lock(&e->lock);
    profile *pr = find_profile(e, id);
    if (pr) do_register(e, pr);
    pthread_mutex_unlock(&e->lock);
}

static void unregister(engine *e, profile *pr, bool remove)
{
    if (pr->registered) q_reg(e, REG_REMOVE, pr->id, 200);
    pr->registered = false;
    if (remove) {
        free(pr->user); free(pr->domain); free(pr->display); free(pr->aor);
        memset(pr, 0, sizeof *pr);
    }
}

EXPORT void UnregisterProfile(engine *e, int id)
{
    pthread_mutex_lock(&e->lock);
    profile *pr = find_profile(e, id);
    if (pr) unregister(e, pr, false);
    pthread_mutex_unlock(&e->lock);
}

EXPORT void UnregisterTerminateProfile(engine *e, int id, bool stopregister)
{
    pthread_mutex_lock(&e->lock);
    profile *pr = find_profile(e, id);
    if (pr) unregister(e, pr, stopregister);
    pthread_mutex_unlock(&e->lock);
}

EXPORT void RemoveProfile(engine *e, int id)
{
    pthread_mutex_lock(&e->lock);
    profile *pr = find_profile(e, id);
    if (pr) {
        free(pr->user); free(pr->domain); free(pr->display); free(pr->aor);
        memset(pr, 0, sizeof *pr);
    }
    pthread_mutex_unlock(&e->lock);
}

EXPORT void SetOutgoingProfile(engine *e, int id) { pthread_mutex_lock(&e->lock); e->outgoing_profile = id; pthread_mutex_unlock(&e->lock); }
EXPORT void SubscribeBusyLamp(engine *e, InteropProfile *p, const char *aor, bool subscribe) { (void)e; (void)p; (void)aor; (void)subscribe; }
EXPORT void SubscribePresence(engine *e, InteropProfile *p, const char *aor, bool subscribe) { (void)e; (void)p; (void)aor; (void)subscribe; }
EXPORT void PublishPresence(engine *e, InteropProfile *p, const char *status, const char *activity, const char *note) { (void)e; (void)p; (void)status; (void)activity; (void)note; }

EXPORT int GetAccountContact(engine *e, int id, char *buf, int len)
{
    pthread_mutex_lock(&e->lock);
    profile *pr = find_profile(e, id);
    int n = 0;
    if (pr && buf && len > 0) {
        char tmp[512];
        snprintf(tmp, sizeof tmp, "sip:%s@127.0.0.1:5060", pr->user ? pr->user : "");
        n = (int)strlen(tmp);
        if (n > len) n = len;
        memcpy(buf, tmp, n);
    }
    pthread_mutex_unlock(&e->lock);
    return n;
}

EXPORT bool SendStaleContactUnreg(engine *e, int id, const char *old) { (void)e; (void)id; (void)old; return true; }
EXPORT void RenewTransports(engine *e, InteropSettings s) { (void)e; (void)s; }
EXPORT void AddTransports(engine *e) { (void)e; }
EXPORT void TerminateConnections(engine *e) { (void)e; }
EXPORT void HandleIpChange(engine *e) { (void)e; }

EXPORT void SendPushConnect(engine *e, int profId, const char *callId, const char *pushuri, const char *token)
{
    (void)profId; (void)callId; (void)pushuri; (void)token;
    pthread_mutex_lock(&e->lock);
    ev_push(&e->sipq, ev_new(EV_PUSHCONNECT));
    pthread_mutex_unlock(&e->lock);
}

/* ---- SIP messages ---- */

EXPORT int64_t SendSMSMessage(engine *e, const char *dest, int profId, const char *text, const char *contentType)
{
    (void)profId; (void)contentType;
    pthread_mutex_lock(&e->lock);
    int handle = ++e->next_sms;
    keep_sent(e, dest, text);
    event *ev = ev_new(EV_MSGRESULT);
    ev->b = e->smsfail == 0;
    ev->i[0] = handle;
    ev->i[1] = e->smsfail ? e->smsfail : 200;
    e->smsfail = 0;
    ev_push(&e->sipq, ev);
    pthread_mutex_unlock(&e->lock);
    return handle;
}

/* ---- calls ---- */

EXPORT bool MakeNativeOutgoingCall(engine *e, const char *dest, int callId, bool useVideo)
{
    (void)useVideo;
    if (!dest || !*dest) return false;
    pthread_mutex_lock(&e->lock);
    call *c = find_call(e, callId) ? NULL : add_call(e, callId, false, dest);
    if (c) {
        c->state = ST_ALERTING;
        q_state(e, ST_CALLING, callId, 100);
        event *ev = ev_new(EV_CALLALERT);
        ev->s[0] = strdup(dest); ev->s[1] = strdup("");
        ev->i[0] = ST_ALERTING; ev->i[1] = callId; ev->i[2] = 180; ev->b = true;
        ev_push(&e->sipq, ev);
        q_state(e, ST_ALERTING, callId, 180);
    }
    pthread_mutex_unlock(&e->lock);
    return c != NULL;
}

/* runs f on the call under the lock; the call table entry may be dropped by f */
#define WITH_CALL(e, id, body) do { \
    pthread_mutex_lock(&(e)->lock); \
    call *c = find_call((e), (id)); \
    if (c) { body; } \
    pthread_mutex_unlock(&(e)->lock); } while (0)

EXPORT void SendProvisionalResponse(engine *e, int callId, bool useVideo)
{
    (void)useVideo;
    WITH_CALL(e, callId, if (c->incoming && c->state == 0) { c->state = ST_INCOMINGCALL; q_state(e, ST_INCOMINGCALL, callId, 180); });
}

EXPORT void AnswerCall(engine *e, int callId, bool acceptVideo)
{
    (void)acceptVideo;
    WITH_CALL(e, callId, c->state = ST_ESTABLISHED; c->answered = true; q_state(e, ST_ESTABLISHED, callId, 200));
}

EXPORT void HoldCall(engine *e, int callId)
{
    WITH_CALL(e, callId, c->state = ST_LOCALHOLD; q_state(e, ST_LOCALHOLD, callId, 200));
}

EXPORT void UnHoldCall(engine *e, int callId)
{
    WITH_CALL(e, callId, c->state = ST_ESTABLISHED; q_state(e, ST_ESTABLISHED, callId, 200));
}

/* the calls held by us join callId's conference: each comes off hold once its re-INVITE is
   answered, a round trip later (pump) */
EXPORT void MergeCall(engine *e, int callId)
{
    (void)callId;
    pthread_mutex_lock(&e->lock);
    for (int k = 0; k < MAXC; k++)
        if (e->callt[k].used && e->callt[k].state == ST_LOCALHOLD) e->callt[k].merge_due = now_ms() + 200;
    pthread_mutex_unlock(&e->lock);
}

EXPORT void EndCall(engine *e, int callId)
{
    WITH_CALL(e, callId, q_state(e, ST_CALL_ENDING, callId, 0);
              q_state(e, ST_CALL_ENDED, callId, c->answered ? 200 : 487); drop_call(c));
}

EXPORT void CancelCall(engine *e, int callId)
{
    WITH_CALL(e, callId, q_state(e, ST_CALL_ENDED, callId, 487); drop_call(c));
}

EXPORT void DeclineCall(engine *e, int callId)
{
    WITH_CALL(e, callId, q_state(e, ST_REJECTING, callId, 603); q_state(e, ST_CALL_ENDED, callId, 603);
              drop_call(c));
}

EXPORT void ForwardCall(engine *e, const char *dest, int callId)
{
    (void)dest;
    WITH_CALL(e, callId, q_state(e, ST_FORWARDING, callId, 302); q_state(e, ST_CALL_ENDED, callId, 302);
              drop_call(c));
}

EXPORT void ReferCall(engine *e, const char *dest, int callId, bool attended, int alternate)
{
    (void)dest; (void)attended; (void)alternate;
    WITH_CALL(e, callId, q_state(e, ST_REFERRING, callId, 202); q_state(e, ST_REFERRED, callId, 200);
              drop_call(c));
}

EXPORT int64_t StartCallRecording(engine *e, const char *file, int callId)
{
    if (!file) return 0;
    WITH_CALL(e, callId,
        rec_flush(c);
        size_t n = strlen(file);
        free(c->recfile);
        c->recfile = strdup(file);
        if (n >= 3) strcpy(c->recfile + n - 3, "out");
        FILE *f = fopen(c->recfile, "wb");
        if (f) fclose(f);
        c->recording = true;
        clock_gettime(CLOCK_MONOTONIC, &c->recstart));
    return 0;
}

EXPORT int64_t StopCallRecording(engine *e, int callId, bool endcall)
{
    (void)endcall;
    WITH_CALL(e, callId, rec_flush(c));
    return 0;
}

EXPORT int64_t EndCallRecording(engine *e, int callId)
{
    WITH_CALL(e, callId, rec_flush(c));
    return 0;
}

EXPORT void GetCallStats(engine *e, int callId, InteropCallStats *st)
{
    (void)e;
    if (!st) return;
    memset(st, 0, sizeof *st);
    st->valid = 1;
    st->callId = callId;
    strcpy(st->codecName, "PCMU");
    strcpy(st->localRtpAddress, "127.0.0.1:4000");
    strcpy(st->remoteRtpAddress, "127.0.0.1:4002");
}

EXPORT void CheckRenderRate(engine *e, int callId, InteropVideoStats *st)
{
    (void)e;
    if (!st) return;
    memset(st, 0, sizeof *st);
    st->callId = callId;
}

EXPORT int GetCameraSupportedResolutions(engine *e, int devId, int maxCount, int *outW, int *outH)
{
    static const int w[] = { 1280, 640, 320 }, h[] = { 720, 480, 240 };
    (void)e;
    if (devId != 0 || !outW || !outH) return 0;
    int n = maxCount < 3 ? maxCount : 3;
    for (int k = 0; k < n; k++) { outW[k] = w[k]; outH[k] = h[k]; }
    return n < 0 ? 0 : n;
}

/* no media here: these calls have nothing to do */
EXPORT void RefreshCall(engine *e, int callId) { (void)e; (void)callId; }
EXPORT void SplitCall(engine *e, int callId) { (void)e; (void)callId; }
EXPORT void MuteCall(engine *e, bool mute, int callId) { (void)e; (void)mute; (void)callId; }
EXPORT void SendDtmfChar(engine *e, int callId, int ch, int mode) { (void)e; (void)callId; (void)ch; (void)mode; }
EXPORT void StopDtmf(engine *e, int callId) { (void)e; (void)callId; }
EXPORT void SetVideoQualitySetting(engine *e, int q) { (void)e; (void)q; }
EXPORT void SetVideoResolutionSetting(engine *e, int w, int h) { (void)e; (void)w; (void)h; }
EXPORT void AddVideo(engine *e, int callId) { (void)e; (void)callId; }
EXPORT void RemoveVideo(engine *e, int callId) { (void)e; (void)callId; }
EXPORT void SendVideoForCall(engine *e, bool send, int callId) { (void)e; (void)send; (void)callId; }
EXPORT void ResizeRenderView(engine *e, int w, int h) { (void)e; (void)w; (void)h; }
EXPORT void SetRemoteRenderer(engine *e, int callId, void *remote, int w, int h, void *buttons, void *local, void *resize) { (void)e; (void)callId; (void)remote; (void)w; (void)h; (void)buttons; (void)local; (void)resize; }
EXPORT void SetLocalRenderer(engine *e, int callId, void *window, int w, int h, void *buttons, void *resize) { (void)e; (void)callId; (void)window; (void)w; (void)h; (void)buttons; (void)resize; }
EXPORT void SetTaskbarOverlayIcon(engine *e, void *window, int icon, const char *description) { (void)e; (void)window; (void)icon; (void)description; }
EXPORT void CreateNativeVideoWindow(engine *e, int callId, void *btn, void *closed, const char *name) { (void)e; (void)callId; (void)btn; (void)closed; (void)name; }
EXPORT void DestroyNativeVideoWindow(engine *e, int callId) { (void)e; (void)callId; }
EXPORT void CloseNativeVideoWindow(engine *e, int callId) { (void)e; (void)callId; }
EXPORT void UpdateVideoMuteState(engine *e, int callId, bool v) { (void)e; (void)callId; (void)v; }
EXPORT void UpdateVideoPauseState(engine *e, int callId, bool v) { (void)e; (void)callId; (void)v; }
EXPORT void UpdateVideoEnabledState(engine *e, int callId, bool v) { (void)e; (void)callId; (void)v; }
EXPORT void UpdateVideoSendState(engine *e, int callId, bool v) { (void)e; (void)callId; (void)v; }

/* ---- XMPP ---- */

EXPORT bool XmppSetCallbacks(engine *e, XmppCallbacks c)
{
    pthread_mutex_lock(&e->lock);
    e->xmpp = c;
    e->xmpp.name = NULL;
    pthread_mutex_unlock(&e->lock);
    return true;
}

EXPORT bool XmppAddProfile(engine *e, InteropXmppProfile p)
{
    pthread_mutex_lock(&e->lock);
    xprofile *x = find_xprofile(e, p.ProfileId);
    for (int k = 0; k < MAXP && !x; k++)
        if (!e->xprofiles[k].used) { x = &e->xprofiles[k]; memset(x, 0, sizeof *x); }
    if (x) { x->used = true; x->id = p.ProfileId; set(&x->jid, p.Jid); }
    pthread_mutex_unlock(&e->lock);
    return x != NULL;
}

static void xdisconnect(engine *e, xprofile *x)
{
    if (x->connected) q_x(e, EV_XDISCONNECTED, x->id, 0, NULL);
    x->connected = false;
    for (int k = 0; k < MAXR; k++) if (e->rooms[k].profile == x->id) e->rooms[k].joined = false;
}

EXPORT void XmppRemoveProfile(engine *e, int id)
{
    pthread_mutex_lock(&e->lock);
    xprofile *x = find_xprofile(e, id);
    if (x) { free(x->jid); memset(x, 0, sizeof *x); }
    pthread_mutex_unlock(&e->lock);
}

EXPORT bool XmppConnect(engine *e, int id)
{
    pthread_mutex_lock(&e->lock);
    xprofile *x = find_xprofile(e, id);
    if (x && !x->connected) { x->connected = true; q_x(e, EV_XCONNECTED, id, 0, NULL); }
    pthread_mutex_unlock(&e->lock);
    return x != NULL;
}

EXPORT void XmppDisconnect(engine *e, int id)
{
    pthread_mutex_lock(&e->lock);
    xprofile *x = find_xprofile(e, id);
    if (x) xdisconnect(e, x);
    pthread_mutex_unlock(&e->lock);
}

EXPORT void XmppDisconnectAll(engine *e)
{
    pthread_mutex_lock(&e->lock);
    for (int k = 0; k < MAXP; k++) if (e->xprofiles[k].used) xdisconnect(e, &e->xprofiles[k]);
    pthread_mutex_unlock(&e->lock);
}

EXPORT void XmppDestroyEngine(engine *e)
{
    pthread_mutex_lock(&e->lock);
    for (int k = 0; k < MAXP; k++) { free(e->xprofiles[k].jid); memset(&e->xprofiles[k], 0, sizeof(xprofile)); }
    for (int k = 0; k < MAXR; k++) e->rooms[k].joined = false;
    ev_free(e->xmppq);
    e->xmppq = NULL;
    pthread_mutex_unlock(&e->lock);
}

EXPORT void ProcessXmppStack(engine *e) { pump(e, true); }

EXPORT bool XmppIsConnected(engine *e, int id)
{
    pthread_mutex_lock(&e->lock);
    xprofile *x = find_xprofile(e, id);
    bool r = x && x->connected;
    pthread_mutex_unlock(&e->lock);
    return r;
}

static int64_t xsend(engine *e, const char *jid, const char *body, char *out, int outlen)
{
    pthread_mutex_lock(&e->lock);
    int n = ++e->next_stanza;
    keep_sent(e, jid, body);
    pthread_mutex_unlock(&e->lock);
    if (out && outlen > 0) snprintf(out, outlen, "standin-%d", n);
    return n;
}

EXPORT int64_t XmppSendMessage(engine *e, int id, const char *jid, const char *body) { (void)id; return xsend(e, jid, body, NULL, 0); }
EXPORT int64_t XmppSendMessage2(engine *e, int id, const char *jid, const char *body, char *out, int outlen) { (void)id; return xsend(e, jid, body, out, outlen); }
EXPORT int64_t XmppSendGroupMessage(engine *e, int id, const char *room, const char *body) { (void)id; return xsend(e, room, body, NULL, 0); }
EXPORT int64_t XmppSendGroupMessage2(engine *e, int id, const char *room, const char *body, char *out, int outlen) { (void)id; return xsend(e, room, body, out, outlen); }

static void xqueue(engine *e, int kind, int id, const char *s)
{
    pthread_mutex_lock(&e->lock);
    if (find_xprofile(e, id)) q_x(e, kind, id, 0, s);
    pthread_mutex_unlock(&e->lock);
}

EXPORT void XmppRequestRoster(engine *e, int id) { xqueue(e, EV_XROSTERDONE, id, NULL); }
static room *find_room(engine *e, const char *jid)
{
    for (int k = 0; k < MAXR; k++)
        if (e->rooms[k].used && jid && !strcasecmp(e->rooms[k].jid, jid)) return &e->rooms[k];
    return NULL;
}

static void q_occupant(engine *e, int id, const char *room, const char *nick, int show)
{
    event *ev = ev_new(EV_XOCCUPANT);
    ev->i[0] = id; ev->i[1] = show; ev->s[0] = sdup(room); ev->s[1] = sdup(nick);
    ev_push(&e->xmppq, ev);
}

EXPORT void XmppJoinRoom(engine *e, int id, const char *jid, const char *nick)
{
    pthread_mutex_lock(&e->lock);
    if (find_xprofile(e, id)) {
        room *r = find_room(e, jid);
        q_x(e, EV_XROOMJOINED, id, 0, jid);
        for (int k = 0; k < MAXR && !r; k++)
            if (!e->rooms[k].used) {
                r = &e->rooms[k];
                r->used = true; r->jid = sdup(jid);
                q_x(e, EV_XROOMCREATED, id, 0, jid);
            }
        if (r) { r->joined = true; r->profile = id; set(&r->nick, nick); }
        q_occupant(e, id, jid, nick, 0);
    }
    pthread_mutex_unlock(&e->lock);
}

EXPORT void XmppLeaveRoom(engine *e, int id, const char *jid)
{
    pthread_mutex_lock(&e->lock);
    room *r = find_room(e, jid);
    if (r && r->joined && find_xprofile(e, id)) { r->joined = false; q_occupant(e, id, jid, r->nick, 5); }
    pthread_mutex_unlock(&e->lock);
    xqueue(e, EV_XROOMLEFT, id, jid);
}

EXPORT void XmppQueryJoinedRooms(engine *e, int id)
{
    pthread_mutex_lock(&e->lock);
    for (int k = 0; k < MAXR; k++)
        if (e->rooms[k].joined && e->rooms[k].profile == id && find_xprofile(e, id))
            q_x(e, EV_XROOMJOINED, id, 0, e->rooms[k].jid);
    pthread_mutex_unlock(&e->lock);
}
EXPORT void XmppQueryMam(engine *e, int id, const char *jid, const char *since, int group) { (void)jid; (void)since; (void)group; xqueue(e, EV_XMAMDONE, id, NULL); }

/* requests a server would answer with nothing the managed side waits for */
EXPORT void XmppSendChatState(engine *e, int id, const char *jid, int state) { (void)e; (void)id; (void)jid; (void)state; }
EXPORT void XmppPublishPresence(engine *e, int id, int show, const char *status) { (void)e; (void)id; (void)show; (void)status; }
EXPORT void XmppSubscribePresence(engine *e, int id, const char *jid, bool sub) { (void)e; (void)id; (void)jid; (void)sub; }
static void xroster(engine *e, int id, const char *jid, const char *name, const char *group, int sub)
{
    pthread_mutex_lock(&e->lock);
    if (find_xprofile(e, id)) {
        event *ev = ev_new(EV_XROSTERITEM);
        ev->i[0] = id; ev->i[1] = sub;
        ev->s[0] = sdup(jid); ev->s[1] = strdup(name ? name : ""); ev->s[2] = strdup(group ? group : "");
        ev_push(&e->xmppq, ev);
    }
    pthread_mutex_unlock(&e->lock);
}

EXPORT void XmppRespondSubscription(engine *e, int id, const char *jid, bool accept) { if (accept) xroster(e, id, jid, NULL, NULL, 2); }
EXPORT void XmppAddContact(engine *e, int id, const char *jid, const char *name, const char *group) { xroster(e, id, jid, name, group, 1); }
EXPORT void XmppRemoveContact(engine *e, int id, const char *jid) { (void)e; (void)id; (void)jid; }
EXPORT void XmppDiscoverRooms(engine *e, int id, const char *server) { (void)e; (void)id; (void)server; }
EXPORT void XmppConfigureRoom(engine *e, int id, const char *room, const char *name, const char *desc, int persistent, int isPublic, int membersOnly) { (void)e; (void)id; (void)room; (void)name; (void)desc; (void)persistent; (void)isPublic; (void)membersOnly; }
EXPORT void XmppInviteToRoom(engine *e, int id, const char *room, const char *invitee, const char *reason) { (void)e; (void)id; (void)room; (void)invitee; (void)reason; }
EXPORT void XmppKickFromRoom(engine *e, int id, const char *room, const char *nick, const char *reason) { (void)e; (void)id; (void)room; (void)nick; (void)reason; }
EXPORT void XmppSetRoomSubject(engine *e, int id, const char *room, const char *subject) { (void)e; (void)id; (void)room; (void)subject; }
EXPORT void XmppDestroyRoom(engine *e, int id, const char *room, const char *reason) { (void)e; (void)id; (void)room; (void)reason; }
EXPORT void XmppSendChatMarker(engine *e, int id, const char *jid, const char *msgId, int type) { (void)e; (void)id; (void)jid; (void)msgId; (void)type; }
EXPORT void XmppEnableCarbons(engine *e, int id) { (void)e; (void)id; }
EXPORT void XmppEnablePush(engine *e, int id, const char *jid, const char *node, const char *secret) { (void)e; (void)id; (void)jid; (void)node; (void)secret; }
EXPORT void XmppDisablePush(engine *e, int id, const char *jid, const char *node) { (void)e; (void)id; (void)jid; (void)node; }
EXPORT void XmppRequestUploadSlot(engine *e, int id, const char *file, int64_t size, const char *type) { (void)e; (void)id; (void)file; (void)size; (void)type; }
EXPORT void XmppRequestVcard(engine *e, int id, const char *jid) { (void)e; (void)id; (void)jid; }
EXPORT void XmppSendMessageReaction(engine *e, int id, const char *jid, const char *msgId, const char *emojis) { (void)e; (void)id; (void)jid; (void)msgId; (void)emojis; }
EXPORT void XmppAcceptFileTransfer(engine *e, int id, const char *sid) { (void)e; (void)id; (void)sid; }
EXPORT void XmppRejectFileTransfer(engine *e, int id, const char *sid) { (void)e; (void)id; (void)sid; }
