/*
 * Stands in for the vendor's native online library, OnlineLibsCBridge: the bridge the C# side
 * (src/OnlineLibs, src/LoopFramework) reaches through [DllImport("OnlineLibsCBridge")].
 *
 * Written from the callers in src. It holds only the functions that src calls, with the
 * marshalling of their C# declarations: a C# string arrives as a char* (UTF-8), a bool as a
 * 4-byte int, a "ref" as a pointer, a StringBuilder as a char* buffer, an IntPtr or delegate
 * callback as a function pointer. A string the C# side receives as a return value is malloc'd,
 * because the runtime frees it.
 *
 * What it does:
 *  - It keeps what its answers need (settings, callbacks, scores...) and answers from that, or
 *    with a plain default; what none needs (positions, layouts...) is dropped.
 *  - Bridge start: TELTENO_InitializeBridge is answered on the next TELTENO_OnUpdate, on the
 *    thread that calls it: bridge initialized, data-center list, Gaia initialized, CRM
 *    initialized, CRM configs refreshed (in that order; the status bits are cleared first).
 *    Events of the registered callbacks (CRM actions, config refreshed, ad events, the
 *    game-campaign config) come on the next TELTENO_OnUpdate as well. A callback handed over
 *    with a single request (IntPtr callback argument) is answered before the request returns.
 *  - CRM: a pointcut is written to the log. A pointcut parameter "action" names the campaign
 *    action the CRM answers with (popup, gift, gift_secured, launch_url, launch_store_item, log,
 *    log_name, log_stats, notification_icon, banner, interstitial, incentivized_video, native_ad).
 *  - Gaia: one local data center; the game-campaign config is the file campaign.json in the
 *    application data folder when it is there, otherwise there is none (error 1, empty text).
 *    The new-version status compares the game's version with the store's versions in the file
 *    versions.txt there (none without it).
 *    Asset URLs are on the vendor's host (the one LoopWrapper's connectivity probe names); the
 *    game's HTTP sends them to the vendor server stand-in.
 *  - Saves (SaveGameManager) are files in the application data folder, named by the save name.
 *  - Ads are always available, shown at once and finished with their reward (one of a reward
 *    named after the location).
 *  - Purchases: nothing is ever bought; the offline store catalogue is empty.
 *  - Sign-in: one local player (id "local_player", name "Player") on every social network.
 *    Leaderboard scores, achievements and the sign-ins are kept in onlinelibs_social.txt in the
 *    data folder. A player still signed in when a start ended is signed in again, and the
 *    login-changed callback told, once the bridge of the next start is up.
 *  - Pointcuts, ad calls, saves, notifications, sign-in and leaderboards are written as lines to
 *    onlinelibs.log in the data folder (appended, one write per line). Lines from before the data
 *    folder is known are kept and written when it is set.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <locale.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define S(x) ((x) ? (x) : "")

/* ------------------------------------------------------------------------------------------ */
/* Values shared with the C# side                                                              */
/* ------------------------------------------------------------------------------------------ */

/* BridgeStatus (src/BridgeStatus.cs): a set bit is a module not (yet) initialized. */
#define STATUS_INITIAL 8191
#define STATUS_CREATED 4095
#define STATUS_INITIALIZED 0

/* OnlineLibs.AdsManager enums (src/OnlineLibs/OnlineLibsNative.Ads.cs), by position. */
enum { AD_BANNER = 0, AD_INTERSTITIAL = 1, AD_NATIVE = 2, AD_INCENTIVISED = 3 };
static const char *const AD_TYPE_NAMES[] = { "BANNER", "INTERSTITIAL", "NATIVE", "INCENTIVISED" };
enum { PROVIDER_GLADS = 2 };
enum { AVAILABILITY_AVAILABLE = 2 };
enum { ADS_SUCCESS = 0 };

/* OnlineLibs.CRM.ActionType (src/OnlineLibs/CRM.cs), by position. */
enum {
	CRM_ACTION_POPUP, CRM_ACTION_GIFT, CRM_ACTION_GIFT_SECURED, CRM_ACTION_LAUNCH_URL,
	CRM_ACTION_LAUNCH_STORE_ITEM, CRM_ACTION_LOG, CRM_ACTION_LOG_NAME, CRM_ACTION_LOG_STATS,
	CRM_ACTION_NOTIFICATION_ICON, CRM_ACTION_GLADS_BANNER, CRM_ACTION_GLADS_INTERSTITIAL,
	CRM_ACTION_GLADS_INCENTIVIZED_VIDEO, CRM_ACTION_NATIVE_AD, CRM_LISTNER_INITIALIZE_CRM
};

/* Gaia (src/OnlineLibs/Gaia.cs). */
enum { GAIA_OP_INIT = 0 };
enum { GAIA_SUCCESS = 0, GAIA_NOT_FOUND = 1 };
/* NewVersionUtils.PandoraUpdateStatus (src/NewVersionUtils.cs), by position. */
enum { UPDATE_NONE = 0, UPDATE_OPTIONAL = 1, UPDATE_REQUIRED = 2 };

/* telteno.SNS (src/telteno/SNS.cs). */
enum { SNS_FACEBOOK = 1, SNS_GAMECENTER = 2, SNS_GAMEAPI = 3, SNS_COUNT = 5 };
static const char *const SNS_NAMES[] = { "0", "Facebook", "GameCenter", "GameAPI", "None" };

/* Results of TELTENO_SaveGame / TELTENO_LoadGame: 0 is success (LoopWrapper.2.cs Load). */
enum { SAVE_OK = 0, SAVE_NO_DATA_FOLDER = 1, SAVE_NOT_FOUND = 2, SAVE_IO_ERROR = 3, SAVE_BAD_ARGUMENT = 4 };

#define LOCAL_PLAYER_ID "local_player"
#define LOCAL_PLAYER_NAME "Player"
#define LOCAL_DATACENTER "local"
#define LOG_FILE "onlinelibs.log"
#define SOCIAL_FILE "onlinelibs_social.txt"
#define CAMPAIGN_FILE "campaign.json"
#define VERSIONS_FILE "versions.txt"
/* The vendor's host, as LoopWrapper's connectivity probe names it. Asset URLs are on it; the
 * game's HTTP (HTTPUtils) sends them to the server stand-in when ONLINE_SERVER_URL is set. */
#define VENDOR_HOST "https://eve.example"

/* ------------------------------------------------------------------------------------------ */
/* Callback shapes (the delegates in src)                                                      */
/* ------------------------------------------------------------------------------------------ */

typedef void (*cb_void)(void);
typedef void (*cb_str)(const char *);
typedef void (*cb_int)(int);
typedef void (*cb_int_str)(int, const char *);
typedef void (*cb_int_str_str)(int, const char *, const char *);
typedef void (*cb_int_int_str)(int, int, const char *);
typedef void (*cb_int_int_int_str)(int, int, int, const char *);
typedef void (*cb_int_int_int_int_str_str)(int, int, int, int, const char *, const char *);
typedef int (*cb_trigger)(int, int, const char *);
typedef void (*cb_gaia_init)(int, int, const char *);

/* Social callback kinds, one slot each per social network. */
enum {
	SOC_LOGIN_CHANGED, SOC_LOGIN_GAIA, SOC_POST_RESULT, SOC_USER_ID, SOC_ACCESS_TOKEN, SOC_USER_NAME,
	SOC_USER_AVATAR, SOC_GET_ALL_ACHIEVEMENTS, SOC_POST_ACHIEVEMENT, SOC_CHANGE_ACHIEVEMENT,
	SOC_RESET_ACHIEVEMENTS, SOC_SHOW_LEADERBOARD, SOC_POST_LEADERBOARD_SCORE, SOC_KIND_COUNT
};

/* Ad callback kinds (AdsManager.RegisterCallbacks). */
enum {
	AD_CB_LOADED, AD_CB_VIEW, AD_CB_ERROR, AD_CB_CLICKED, AD_CB_FINISHED, AD_CB_REQUEST,
	AD_CB_CHANGE_PROVIDER, AD_CB_CHECK_AVAILABLE, AD_CB_REWARD, AD_CB_REDIRECT, AD_CB_RESUMED_MUSIC,
	AD_CB_MRAID_EXPAND, AD_CB_PAUSE_MUSIC, AD_CB_MRAID_CLOSED, AD_CB_COUNT
};

/* ------------------------------------------------------------------------------------------ */
/* Small helpers                                                                               */
/* ------------------------------------------------------------------------------------------ */

typedef struct {
	char *p;
	size_t n, cap;
} strbuf;

static void sb_grow(strbuf *b, size_t more)
{
	if (b->n + more + 1 <= b->cap)
		return;
	size_t cap = b->cap ? b->cap : 64;
	while (cap < b->n + more + 1)
		cap *= 2;
	char *p = realloc(b->p, cap);
	if (!p)
		abort();
	b->p = p;
	b->cap = cap;
}

static void sb_putn(strbuf *b, const char *s, size_t n)
{
	sb_grow(b, n);
	memcpy(b->p + b->n, s, n);
	b->n += n;
	b->p[b->n] = '\0';
}

static void sb_puts(strbuf *b, const char *s)
{
	sb_putn(b, S(s), strlen(S(s)));
}

static void sb_vprintf(strbuf *b, const char *fmt, va_list ap)
{
	va_list again;
	va_copy(again, ap);
	int n = vsnprintf(NULL, 0, fmt, ap);
	if (n >= 0) {
		sb_grow(b, (size_t)n);
		vsnprintf(b->p + b->n, (size_t)n + 1, fmt, again);
		b->n += (size_t)n;
	}
	va_end(again);
}

static void sb_printf(strbuf *b, const char *fmt, ...)
{
	va_list ap;
	va_start(ap, fmt);
	sb_vprintf(b, fmt, ap);
	va_end(ap);
}

/* A JSON string literal, quotes included. */
static void sb_json(strbuf *b, const char *s)
{
	sb_putn(b, "\"", 1);
	for (const unsigned char *c = (const unsigned char *)S(s); *c; c++) {
		if (*c == '"' || *c == '\\') {
			char e[2] = { '\\', (char)*c };
			sb_putn(b, e, 2);
		} else if (*c < 0x20) {
			sb_printf(b, "\\u%04x", *c);
		} else {
			sb_putn(b, (const char *)c, 1);
		}
	}
	sb_putn(b, "\"", 1);
}

/* A number, with '.' whatever the process locale. */
static void sb_number(strbuf *b, double v)
{
	char tmp[64];
	snprintf(tmp, sizeof tmp, "%.15g", v);
	for (char *c = tmp; *c; c++)
		if (*c == ',')
			*c = '.';
	sb_puts(b, tmp);
}

static char *sb_take(strbuf *b)
{
	if (!b->p) {
		b->p = malloc(1);
		if (!b->p)
			abort();
		b->p[0] = '\0';
	}
	char *p = b->p;
	b->p = NULL;
	b->n = b->cap = 0;
	return p;
}

static char *dup_str(const char *s)
{
	char *p = strdup(S(s));
	if (!p)
		abort();
	return p;
}

static void set_str(char **slot, const char *s)
{
	free(*slot);
	*slot = dup_str(s);
}

/* A value written into a log or store line: no line breaks, no tabs. */
static char *one_line(const char *s)
{
	char *p = dup_str(s);
	for (char *c = p; *c; c++)
		if (*c == '\n' || *c == '\r' || *c == '\t')
			*c = ' ';
	return p;
}

/* Copies text into a C# StringBuilder buffer of size bytes (terminating NUL included). */
static void copy_out(char *buffer, int size, const char *text)
{
	if (!buffer || size <= 0)
		return;
	size_t n = strlen(S(text));
	if (n > (size_t)size - 1)
		n = (size_t)size - 1;
	memcpy(buffer, S(text), n);
	buffer[n] = '\0';
}

/* The same with a made text (NULL: none, copied as empty), which it frees. */
static void give_out(char *buffer, int size, char *text)
{
	copy_out(buffer, size, text);
	free(text);
}

/* The buffer size a made text needs, terminating NUL included (0 for none). Frees it. */
static int buffer_size_of(char *text)
{
	int size = text ? (int)strlen(text) + 1 : 0;
	free(text);
	return size;
}

static int make_dirs(const char *dir)
{
	char *p = dup_str(dir);
	for (char *c = p + 1; *c; c++) {
		if (*c == '/') {
			*c = '\0';
			mkdir(p, 0777);
			*c = '/';
		}
	}
	int r = mkdir(p, 0777);
	free(p);
	return (r == 0 || errno == EEXIST) ? 0 : -1;
}

static char *read_file(const char *path, size_t *size)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return NULL;
	strbuf b = { 0 };
	char chunk[8192];
	size_t n;
	while ((n = fread(chunk, 1, sizeof chunk, f)) > 0)
		sb_putn(&b, chunk, n);
	int failed = ferror(f);
	fclose(f);
	if (failed) {
		free(b.p);
		return NULL;
	}
	if (size)
		*size = b.n;
	return sb_take(&b);
}

/* Writes a whole file through a temporary file and a rename, so a reader never sees half of it. */
static int write_file(const char *path, const char *data, size_t size)
{
	strbuf tmp = { 0 };
	sb_printf(&tmp, "%s.tmp%ld", path, (long)getpid());
	FILE *f = fopen(tmp.p, "wb");
	if (!f) {
		free(tmp.p);
		return -1;
	}
	int ok = fwrite(data, 1, size, f) == size;
	ok = (fclose(f) == 0) && ok;
	if (ok)
		ok = rename(tmp.p, path) == 0;
	if (!ok)
		unlink(tmp.p);
	free(tmp.p);
	return ok ? 0 : -1;
}

/* Growable arrays (records, count, cap) of records whose first member is their key, a string. */

/* The record with the key, or NULL. */
static void *find_record(void *records, int count, size_t size, const char *key)
{
	for (int i = 0; i < count; i++) {
		char *record = (char *)records + size * (size_t)i;
		if (strcmp(*(char **)record, S(key)) == 0)
			return record;
	}
	return NULL;
}

/* Doubles the room of a growable array (room for 8 the first time). */
static void *grow(void *records, int *cap, size_t size)
{
	*cap = *cap ? *cap * 2 : 8;
	records = realloc(records, size * (size_t)*cap);
	if (!records)
		abort();
	return records;
}

/* A new record, zeroed, at the end of a growable array. */
#define ADD_RECORD(records, count, cap) \
	((count) == (cap) ? (void)((records) = grow((records), &(cap), sizeof *(records))) : (void)0, \
	 memset(&(records)[(count)++], 0, sizeof *(records)))

static void now_iso(char *out, size_t size)
{
	time_t t = time(NULL);
	struct tm tm;
	gmtime_r(&t, &tm);
	strftime(out, size, "%Y-%m-%dT%H:%M:%SZ", &tm);
}

/* ------------------------------------------------------------------------------------------ */
/* State                                                                                       */
/* ------------------------------------------------------------------------------------------ */

typedef struct {
	char *player_id;
	char *display_name;
	double score;
} lb_entry;

typedef struct {
	char *id;
	char *created;
	lb_entry *entries;
	int count, cap;
} leaderboard;

typedef struct {
	char *id;
	int progress; /* percent, 100 = unlocked */
} achievement;

typedef struct job job;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

static struct {
	/* bridge */
	int status;
	int init_requested;
	unsigned long long updates;
	char *settings;
	char *data_path;
	int console_logs;
	strbuf pending_log; /* lines logged before the data folder is known */
	job *jobs, *jobs_tail;

	/* registered callbacks, cast to their shape where they are called */
	void *bridge_init;
	void *log;
	void *get_signature;
	void *trigger_pointcut;
	void *config_refreshed;
	void *gaia_init;
	void *list_datacenters;
	void *get_crm_config;
	void *import_friends;
	void *social[SNS_COUNT][SOC_KIND_COUNT];
	void *ads[AD_CB_COUNT];

	/* social */
	int logged_in[SNS_COUNT];
	int kept_sign_in[SNS_COUNT]; /* signed in when the last start ended */
	leaderboard *leaderboards;
	int leaderboard_count, leaderboard_cap;
	achievement *achievements;
	int achievement_count, achievement_cap;

	/* saves */
	char *last_load; /* the buffer handed out by the last TELTENO_LoadGame */
} g = { .status = STATUS_INITIAL };

static void lock(void)
{
	pthread_mutex_lock(&g_lock);
}

static void unlock(void)
{
	pthread_mutex_unlock(&g_lock);
}

static void set_callback(void **slot, void *fp)
{
	lock();
	*slot = fp;
	unlock();
}

static void *get_callback(void **slot)
{
	lock();
	void *fp = *slot;
	unlock();
	return fp;
}

/* A text made under the lock. */
static char *made_locked(char *(*make)(void))
{
	lock();
	char *text = make();
	unlock();
	return text;
}

/* A path in the data folder, or NULL when the data folder is not known yet. Lock held. */
static char *data_file(const char *name)
{
	if (!g.data_path)
		return NULL;
	strbuf b = { 0 };
	sb_puts(&b, g.data_path);
	if (b.n == 0 || b.p[b.n - 1] != '/')
		sb_puts(&b, "/");
	sb_puts(&b, name);
	return sb_take(&b);
}

/* ------------------------------------------------------------------------------------------ */
/* The log file                                                                                */
/* ------------------------------------------------------------------------------------------ */

static void append_to_log_file(const char *text, size_t n)
{
	char *path = data_file(LOG_FILE);
	if (!path)
		return;
	int fd = open(path, O_WRONLY | O_CREAT | O_APPEND, 0666);
	if (fd >= 0) {
		while (n > 0) {
			ssize_t w = write(fd, text, n);
			if (w <= 0)
				break;
			text += w;
			n -= (size_t)w;
		}
		close(fd);
	}
	free(path);
}

/* Writes one line: to the log file when the data folder is known, otherwise into memory. The
 * line also goes to the C# log callback when one is registered and console logs are on. */
static void log_line(const char *fmt, ...)
{
	strbuf b = { 0 };
	va_list ap;
	va_start(ap, fmt);
	sb_vprintf(&b, fmt, ap);
	va_end(ap);
	if (!b.p)
		return;
	for (size_t i = 0; i < b.n; i++)
		if (b.p[i] == '\n' || b.p[i] == '\r')
			b.p[i] = ' ';

	lock();
	cb_str forward = g.console_logs ? (cb_str)g.log : NULL;
	sb_putn(&b, "\n", 1);
	if (g.data_path)
		append_to_log_file(b.p, b.n);
	else
		sb_putn(&g.pending_log, b.p, b.n);
	unlock();

	if (forward) {
		b.p[b.n - 1] = '\0';
		forward(b.p);
	}
	free(b.p);
}

/* ------------------------------------------------------------------------------------------ */
/* Jobs: answers that come on the next TELTENO_OnUpdate                                        */
/* ------------------------------------------------------------------------------------------ */

enum job_kind {
	JOB_BRIDGE_INIT, JOB_LIST_DATACENTERS, JOB_GAIA_INIT, JOB_CRM_ACTION, JOB_CONFIG_REFRESHED,
	JOB_GET_CRM_CONFIG, JOB_AD_EVENT, JOB_SIGN_IN
};

struct job {
	enum job_kind kind;
	unsigned long long due; /* runs on the update with this number */
	int a, b, c;
	char *s1;
	job *next;
};

/* Queues a job for the update "delay" updates from now (1 = the next one). */
static job *queue_job(enum job_kind kind, unsigned delay)
{
	job *j = calloc(1, sizeof *j);
	if (!j)
		abort();
	j->kind = kind;
	lock();
	j->due = g.updates + delay;
	if (g.jobs_tail)
		g.jobs_tail->next = j;
	else
		g.jobs = j;
	g.jobs_tail = j;
	unlock();
	return j;
}

static void free_job(job *j)
{
	free(j->s1);
	free(j);
}

static void drop_jobs(void)
{
	job *j = g.jobs;
	while (j) {
		job *next = j->next;
		free_job(j);
		j = next;
	}
	g.jobs = g.jobs_tail = NULL;
}

static job *queue_ad_event(int callback, int ad_type, int second, unsigned delay, const char *location)
{
	job *j = queue_job(JOB_AD_EVENT, delay);
	j->a = callback;
	j->b = ad_type;
	j->c = second;
	j->s1 = dup_str(location);
	return j;
}

static int valid_sns(int sns);
static void sign_in(int sns, int logged);

static void run_job(job *j)
{
	switch (j->kind) {
	case JOB_BRIDGE_INIT: {
		lock();
		/* Every module is up from here on: the bridge-init handler may read the status. */
		g.status = STATUS_INITIALIZED;
		cb_void cb = (cb_void)g.bridge_init;
		unlock();
		if (cb)
			cb();
		break;
	}
	case JOB_LIST_DATACENTERS: {
		cb_int_str cb = (cb_int_str)get_callback(&g.list_datacenters);
		if (cb)
			cb(GAIA_SUCCESS, "[\"" LOCAL_DATACENTER "\"]");
		break;
	}
	case JOB_GAIA_INIT: {
		cb_gaia_init cb = (cb_gaia_init)get_callback(&g.gaia_init);
		if (cb)
			cb(GAIA_OP_INIT, GAIA_SUCCESS, "{\"datacenter\":\"" LOCAL_DATACENTER "\"}");
		break;
	}
	case JOB_CRM_ACTION: {
		cb_trigger cb = (cb_trigger)get_callback(&g.trigger_pointcut);
		if (cb)
			cb(j->a, 1, S(j->s1));
		break;
	}
	case JOB_CONFIG_REFRESHED: {
		cb_void cb = (cb_void)get_callback(&g.config_refreshed);
		if (cb)
			cb();
		break;
	}
	case JOB_GET_CRM_CONFIG: {
		lock();
		cb_int_str cb = (cb_int_str)g.get_crm_config;
		char *path = data_file(CAMPAIGN_FILE);
		unlock();
		char *config = path ? read_file(path, NULL) : NULL;
		if (config)
			log_line("CRM CONFIG %s", CAMPAIGN_FILE);
		else
			log_line("CRM CONFIG none");
		if (cb) {
			if (config)
				cb(GAIA_SUCCESS, config);
			else
				cb(GAIA_NOT_FOUND, "");
		}
		free(config);
		free(path);
		break;
	}
	case JOB_AD_EVENT: {
		void *cb = get_callback(&g.ads[j->a]);
		if (j->a == AD_CB_REWARD)
			log_line("ADS Reward %s", S(j->s1));
		if (!cb)
			break;
		switch (j->a) {
		case AD_CB_CHECK_AVAILABLE:
		case AD_CB_LOADED:
		case AD_CB_VIEW:
		case AD_CB_FINISHED:
			((cb_int_int_str)cb)(j->b, j->c, S(j->s1));
			break;
		case AD_CB_REWARD:
			/* one of the reward, named after the location */
			((cb_int_int_int_int_str_str)cb)(j->b, j->c, 1, 1, S(j->s1), S(j->s1));
			break;
		}
		break;
	}
	case JOB_SIGN_IN:
		sign_in(j->a, 1);
		break;
	}
}

/* Runs the jobs that are due, oldest first. Jobs queued while they run wait for a later update. */
static void run_due_jobs(void)
{
	lock();
	unsigned long long now = g.updates;
	job *list = g.jobs;
	g.jobs = g.jobs_tail = NULL;
	unlock();

	job *kept = NULL, *kept_tail = NULL;
	while (list) {
		job *j = list;
		list = list->next;
		j->next = NULL;
		if (j->due <= now) {
			run_job(j);
			free_job(j);
		} else {
			if (kept_tail)
				kept_tail->next = j;
			else
				kept = j;
			kept_tail = j;
		}
	}

	if (kept) {
		lock();
		kept_tail->next = g.jobs;
		if (!g.jobs)
			g.jobs_tail = kept_tail;
		g.jobs = kept;
		unlock();
	}
}

/* ------------------------------------------------------------------------------------------ */
/* Leaderboards and achievements                                                               */
/* ------------------------------------------------------------------------------------------ */

static leaderboard *find_leaderboard(const char *id, int create)
{
	leaderboard *lb = find_record(g.leaderboards, g.leaderboard_count, sizeof *lb, id);
	if (lb || !create)
		return lb;
	lb = ADD_RECORD(g.leaderboards, g.leaderboard_count, g.leaderboard_cap);
	lb->id = one_line(id);
	char created[32];
	now_iso(created, sizeof created);
	lb->created = dup_str(created);
	return lb;
}

static lb_entry *find_entry(leaderboard *lb, const char *player_id, int create)
{
	lb_entry *e = find_record(lb->entries, lb->count, sizeof *e, player_id);
	if (e || !create)
		return e;
	e = ADD_RECORD(lb->entries, lb->count, lb->cap);
	e->player_id = one_line(player_id);
	e->display_name = dup_str("");
	return e;
}

/* By score (sign 1: ascending, -1: descending), then by player id. */
static int by_score(const lb_entry *a, const lb_entry *b, int sign)
{
	if (a->score < b->score)
		return -sign;
	if (a->score > b->score)
		return sign;
	return strcmp(a->player_id, b->player_id);
}

static int ascending_scores(const void *a, const void *b)
{
	return by_score(a, b, 1);
}

static int descending_scores(const void *a, const void *b)
{
	return by_score(a, b, -1);
}

static void sort_leaderboard(leaderboard *lb, int ascending)
{
	if (lb->count > 1)
		qsort(lb->entries, (size_t)lb->count, sizeof *lb->entries, ascending ? ascending_scores : descending_scores);
}

static achievement *find_achievement(const char *id, int create)
{
	achievement *a = find_record(g.achievements, g.achievement_count, sizeof *a, id);
	if (a || !create)
		return a;
	a = ADD_RECORD(g.achievements, g.achievement_count, g.achievement_cap);
	a->id = one_line(id);
	return a;
}

static int by_achievement_id(const void *a, const void *b)
{
	return strcmp(((const achievement *)a)->id, ((const achievement *)b)->id);
}

static void clear_achievements(void)
{
	for (int i = 0; i < g.achievement_count; i++)
		free(g.achievements[i].id);
	free(g.achievements);
	g.achievements = NULL;
	g.achievement_count = g.achievement_cap = 0;
}

static void clear_social_store(void)
{
	for (int i = 0; i < g.leaderboard_count; i++) {
		leaderboard *lb = &g.leaderboards[i];
		for (int k = 0; k < lb->count; k++) {
			free(lb->entries[k].player_id);
			free(lb->entries[k].display_name);
		}
		free(lb->entries);
		free(lb->id);
		free(lb->created);
	}
	free(g.leaderboards);
	g.leaderboards = NULL;
	g.leaderboard_count = g.leaderboard_cap = 0;
	clear_achievements();
}

/* The store file: one tab-separated record a line,
 *   leaderboard <id> <created> <player id> <display name> <score>
 *   achievement <id> <progress>
 *   signed_in <social network>
 * Lock held. */
static void save_social_store(void)
{
	char *path = data_file(SOCIAL_FILE);
	if (!path)
		return;
	strbuf b = { 0 };
	for (int i = 0; i < g.leaderboard_count; i++) {
		leaderboard *lb = &g.leaderboards[i];
		for (int k = 0; k < lb->count; k++) {
			sb_printf(&b, "leaderboard\t%s\t%s\t%s\t%s\t", lb->id, lb->created, lb->entries[k].player_id, lb->entries[k].display_name);
			sb_number(&b, lb->entries[k].score);
			sb_puts(&b, "\n");
		}
	}
	for (int i = 0; i < g.achievement_count; i++)
		sb_printf(&b, "achievement\t%s\t%d\n", g.achievements[i].id, g.achievements[i].progress);
	for (int sns = 0; sns < SNS_COUNT; sns++)
		if (g.logged_in[sns])
			sb_printf(&b, "signed_in\t%d\n", sns);
	write_file(path, b.p ? b.p : "", b.n);
	free(b.p);
	free(path);
}

static double parse_number(const char *s)
{
	/* strtod follows the process locale; the file always has '.'. */
	char *copy = dup_str(s);
	struct lconv *lc = localeconv();
	if (lc && lc->decimal_point && lc->decimal_point[0] && lc->decimal_point[0] != '.')
		for (char *c = copy; *c; c++)
			if (*c == '.')
				*c = lc->decimal_point[0];
	double v = strtod(copy, NULL);
	free(copy);
	return v;
}

/* Lock held. */
static void load_social_store(void)
{
	clear_social_store();
	char *path = data_file(SOCIAL_FILE);
	if (!path)
		return;
	char *text = read_file(path, NULL);
	free(path);
	if (!text)
		return;
	char *save_line = NULL;
	for (char *line = strtok_r(text, "\n", &save_line); line; line = strtok_r(NULL, "\n", &save_line)) {
		char *fields[8];
		int n = 0;
		char *cursor = line;
		while (n < 8) {
			fields[n++] = cursor;
			char *tab = strchr(cursor, '\t');
			if (!tab)
				break;
			*tab = '\0';
			cursor = tab + 1;
		}
		if (n == 6 && strcmp(fields[0], "leaderboard") == 0) {
			leaderboard *lb = find_leaderboard(fields[1], 1);
			set_str(&lb->created, fields[2]);
			lb_entry *e = find_entry(lb, fields[3], 1);
			set_str(&e->display_name, fields[4]);
			e->score = parse_number(fields[5]);
		} else if (n == 3 && strcmp(fields[0], "achievement") == 0) {
			achievement *a = find_achievement(fields[1], 1);
			a->progress = atoi(fields[2]);
		} else if (n == 2 && strcmp(fields[0], "signed_in") == 0 && valid_sns(atoi(fields[1]))) {
			g.kept_sign_in[atoi(fields[1])] = 1;
		}
	}
	free(text);
}

/* ------------------------------------------------------------------------------------------ */
/* Resetting for a new start                                                                   */
/* ------------------------------------------------------------------------------------------ */

/* Everything a start gives or learns, except the registered callbacks (the C# side registers
 * several of them before TELTENO_OnInit). Lock held. */
static void reset_session(void)
{
	drop_jobs();
	g.status = STATUS_INITIAL;
	g.init_requested = 0;
	g.updates = 0;
	free(g.settings);
	g.settings = NULL;
	/* Lines still waiting for a data folder stay: they go to the folder this start sets. */
	free(g.data_path);
	g.data_path = NULL;

	memset(g.logged_in, 0, sizeof g.logged_in);
	memset(g.kept_sign_in, 0, sizeof g.kept_sign_in);
	clear_social_store();

	free(g.last_load);
	g.last_load = NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.OnlineLibsCBridge                                                                */
/* ------------------------------------------------------------------------------------------ */

EXPORT void TELTENO_OnInit(cb_void bridge_initialized, const char *creation_settings)
{
	lock();
	reset_session();
	g.bridge_init = (void *)bridge_initialized;
	g.settings = dup_str(creation_settings);
	g.status = STATUS_CREATED;
	unlock();
}

EXPORT void TELTENO_OnUpdate(unsigned int dt_ms)
{
	(void)dt_ms;
	lock();
	g.updates++;
	unlock();
	run_due_jobs();
}

EXPORT void TELTENO_OnPause(void)
{
	lock();
	save_social_store();
	unlock();
}

/* Nothing waits for a resume here. */
EXPORT void TELTENO_OnResume(void)
{
}

EXPORT void TELTENO_OnDestroy(void)
{
	lock();
	save_social_store();
	drop_jobs();
	g.status = STATUS_INITIAL;
	g.init_requested = 0;
	unlock();
}

/* The modules start: the answers come on the next TELTENO_OnUpdate. */
EXPORT void TELTENO_InitializeBridge(void)
{
	lock();
	int already = g.init_requested || g.status == STATUS_INITIAL;
	if (!already)
		g.init_requested = 1;
	unlock();
	if (already)
		return;
	queue_job(JOB_BRIDGE_INIT, 1);
	queue_job(JOB_LIST_DATACENTERS, 1);
	queue_job(JOB_GAIA_INIT, 1);
	job *crm = queue_job(JOB_CRM_ACTION, 1);
	crm->a = CRM_LISTNER_INITIALIZE_CRM;
	crm->s1 = dup_str("{}");
	queue_job(JOB_CONFIG_REFRESHED, 1);
	for (int sns = 0; sns < SNS_COUNT; sns++)
		if (g.kept_sign_in[sns])
			queue_job(JOB_SIGN_IN, 1)->a = sns;
}

EXPORT int TELTENO_GetStatus(void)
{
	lock();
	int status = g.status;
	unlock();
	return status;
}

EXPORT void TELTENO_RegisterLogCallback(cb_str fp)
{
	set_callback(&g.log, (void *)fp);
}

EXPORT void TELTENO_EnableConsoleLogs(void)
{
	lock();
	g.console_logs = 1;
	unlock();
}

/* No streaming asset is read through the bridge here. */
EXPORT void TELTENO_RegisterReadStreamingAssetCallback(void *fp)
{
	(void)fp;
}

EXPORT void TELTENO_ShowCannotGoBack(void)
{
	log_line("UI ShowCannotGoBack");
}

/* No music player runs beside the game here. */
EXPORT int TELTENO_IsUserMusicIsPlaying(void)
{
	return 0;
}

/* There is no system rate-the-game screen here: the game shows its own. */
EXPORT int TELTENO_CanUseSystemRateGameFunction(void)
{
	return 0;
}

/* No music player runs: its status never changes. */
EXPORT void TELTENO_RegisterUserMusicStatusChanged(cb_int fp)
{
	(void)fp;
}

EXPORT void TELTENO_SetApplicationDataPath(const char *path)
{
	lock();
	set_str(&g.data_path, path);
	make_dirs(g.data_path);
	if (g.pending_log.n > 0)
		append_to_log_file(g.pending_log.p, g.pending_log.n);
	free(g.pending_log.p);
	memset(&g.pending_log, 0, sizeof g.pending_log);
	load_social_store();
	unlock();
}

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.OnlineLibsUtils                                                                  */
/* ------------------------------------------------------------------------------------------ */

EXPORT void TELTENO_SendLocalNotification(const char *subject, const char *body, const char *type, unsigned int delay, const char *sound_path)
{
	(void)body;
	(void)sound_path;
	char *s = one_line(subject);
	log_line("NOTIFICATION Send %s %u %s", S(type), delay, s);
	free(s);
}

EXPORT void TELTENO_RegisterForPushNotifications(void)
{
	log_line("NOTIFICATION RegisterForPush");
}

EXPORT void TELTENO_CancelAllLocalNotifications(void)
{
	log_line("NOTIFICATION CancelAll");
}

EXPORT void TELTENO_AskForNotificationPermission(void)
{
	log_line("NOTIFICATION AskPermission");
}

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.SaveGameManager                                                                  */
/* ------------------------------------------------------------------------------------------ */

/* The path of a save in the data folder; otherwise the reason there is none. */
static int save_path(const char *name, int arguments_given, char **path)
{
	if (!arguments_given || !name || !*name || name[0] == '/' || strstr(name, ".."))
		return SAVE_BAD_ARGUMENT;
	lock();
	*path = data_file(name);
	unlock();
	return *path ? SAVE_OK : SAVE_NO_DATA_FOLDER;
}

/* data_size is the C# string's length in UTF-16 units; the whole UTF-8 text is what was given,
 * so the whole text is written. */
EXPORT int TELTENO_SaveGame(const char *save_file_name, const char *data, int data_size)
{
	(void)data_size;
	char *path;
	int result = save_path(save_file_name, data != NULL, &path);
	if (result != SAVE_OK)
		return result;
	char *slash = strrchr(path, '/');
	if (slash) {
		*slash = '\0';
		make_dirs(path);
		*slash = '/';
	}
	size_t n = strlen(data);
	result = write_file(path, data, n) == 0 ? SAVE_OK : SAVE_IO_ERROR;
	free(path);
	log_line("SAVE %s %zu%s", save_file_name, n, result == SAVE_OK ? "" : " failed");
	return result;
}

/* The text is handed out in a buffer that stays the stand-in's: the C# side copies it at once,
 * and the next load frees it. */
EXPORT int TELTENO_LoadGame(const char *save_file_name, void **data, int *data_size)
{
	char *path;
	int result = save_path(save_file_name, data && data_size, &path);
	if (result != SAVE_OK)
		return result;
	size_t size = 0;
	errno = 0;
	char *text = read_file(path, &size);
	int missing = !text && errno == ENOENT;
	free(path);
	if (!text) {
		log_line("LOAD %s %s", save_file_name, missing ? "missing" : "failed");
		return missing ? SAVE_NOT_FOUND : SAVE_IO_ERROR;
	}
	lock();
	free(g.last_load);
	g.last_load = text;
	unlock();
	*data = text;
	*data_size = (int)size;
	log_line("LOAD %s %zu", save_file_name, size);
	return SAVE_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.IAP.IAPManager, OnlineLibs.offlineitems.OfflineStore                             */
/* ------------------------------------------------------------------------------------------ */

/* Never called: nothing is ever bought. */
EXPORT void TELTENO_RegisterTransactionCompletedCallback(void *fp)
{
	(void)fp;
}

/* Answers the callback registered before this one. */
EXPORT void *TELTENO_RegisterGetSignatureCallback(void *fp)
{
	lock();
	void *previous = g.get_signature;
	g.get_signature = fp;
	unlock();
	return previous;
}

#define EMPTY_CATALOGUE "{\"items\":[]}"

/* The buffer size the catalogue needs, terminating NUL included. */
EXPORT int TELTENO_ComputeAndGetOfflineStoreDataSize(void)
{
	return (int)sizeof EMPTY_CATALOGUE;
}

/* 0 = filled. */
EXPORT int TELTENO_GetOfflineStoreData(char *buffer, int size)
{
	if (!buffer || size < (int)sizeof EMPTY_CATALOGUE)
		return 1;
	copy_out(buffer, size, EMPTY_CATALOGUE);
	return 0;
}

/* ------------------------------------------------------------------------------------------ */
/* CustomerCare, InGameBrowser, IGP, NativeShare                                               */
/* ------------------------------------------------------------------------------------------ */

EXPORT void TELTENO_ShowCustomerCare(void)
{
	log_line("UI ShowCustomerCare");
}

EXPORT void TELTENO_ShowGameReview(int use_external_browser)
{
	log_line("UI ShowGameReview external=%d", use_external_browser ? 1 : 0);
}

EXPORT void TELTENO_ShowGameUpdateVersion(int use_external_browser)
{
	log_line("UI ShowGameUpdateVersion external=%d", use_external_browser ? 1 : 0);
}

/* Nothing opens here: the request is written to the log. */
EXPORT void TELTENO_IGBOpenURL(const char *url, int use_external_browser)
{
	log_line("UI OpenURL %s external=%d", S(url), use_external_browser ? 1 : 0);
}

/* The platform's share sheet: the request is written to the log. */
EXPORT void TELTENO_NativeShare(const char *body, const char *subject, const char *url, const char *file_path, const char *mime_type, int chooser, const char *chooser_text)
{
	(void)body;
	(void)mime_type;
	(void)chooser;
	(void)chooser_text;
	char *s = one_line(subject);
	log_line("UI NativeShare %s %s %s", S(url), S(file_path), s);
	free(s);
}

EXPORT void TELTENO_LaunchIGP(void)
{
	log_line("UI LaunchIGP");
}

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.CRM                                                                              */
/* ------------------------------------------------------------------------------------------ */

EXPORT void TELTENO_RegisterTiggerPointcutCallback(cb_trigger fp)
{
	set_callback(&g.trigger_pointcut, (void *)fp);
}

EXPORT void TELTENO_RegisterConfigRefreshedCallback(cb_void fp)
{
	set_callback(&g.config_refreshed, (void *)fp);
}

static const struct {
	const char *name;
	int action;
} CRM_ACTION_NAMES[] = {
	{ "popup", CRM_ACTION_POPUP },
	{ "gift", CRM_ACTION_GIFT },
	{ "gift_secured", CRM_ACTION_GIFT_SECURED },
	{ "launch_url", CRM_ACTION_LAUNCH_URL },
	{ "launch_store_item", CRM_ACTION_LAUNCH_STORE_ITEM },
	{ "log", CRM_ACTION_LOG },
	{ "log_name", CRM_ACTION_LOG_NAME },
	{ "log_stats", CRM_ACTION_LOG_STATS },
	{ "notification_icon", CRM_ACTION_NOTIFICATION_ICON },
	{ "banner", CRM_ACTION_GLADS_BANNER },
	{ "interstitial", CRM_ACTION_GLADS_INTERSTITIAL },
	{ "incentivized_video", CRM_ACTION_GLADS_INCENTIVIZED_VIDEO },
	{ "native_ad", CRM_ACTION_NATIVE_AD },
};

static int crm_action_by_name(const char *name)
{
	if (!name)
		return -1;
	for (size_t i = 0; i < sizeof CRM_ACTION_NAMES / sizeof CRM_ACTION_NAMES[0]; i++)
		if (strcasecmp(name, CRM_ACTION_NAMES[i].name) == 0)
			return CRM_ACTION_NAMES[i].action;
	return -1;
}

EXPORT void TELTENO_CrmTriggerPointcut(const char *location, const char *p1_name, const char *p1_value, const char *p2_name, const char *p2_value, const char *p3_name, const char *p3_value)
{
	const char *names[3] = { p1_name, p2_name, p3_name };
	const char *values[3] = { p1_value, p2_value, p3_value };

	strbuf line = { 0 };
	strbuf arguments = { 0 };
	sb_printf(&line, "POINTCUT %s", S(location));
	int action = -1;
	for (int i = 0; i < 3; i++) {
		if (!names[i] || !*names[i])
			continue;
		sb_printf(&line, " %s=%s", names[i], S(values[i]));
		sb_printf(&arguments, "%s%s=%s", arguments.n ? "&" : "", names[i], S(values[i]));
		if (strcasecmp(names[i], "action") == 0)
			action = crm_action_by_name(values[i]);
	}
	log_line("%s", line.p);
	free(line.p);

	if (action >= 0) {
		strbuf json = { 0 };
		sb_puts(&json, "{\"ads_location\":");
		sb_json(&json, location);
		sb_puts(&json, ",\"pointcut_id\":");
		sb_json(&json, location);
		sb_puts(&json, ",\"pointcut_arguments\":");
		sb_json(&json, arguments.p ? arguments.p : "");
		sb_printf(&json, ",\"crm_action_type\":%d}", action);
		job *j = queue_job(JOB_CRM_ACTION, 1);
		j->a = action;
		j->s1 = sb_take(&json);
	}
	free(arguments.p);
}

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.Gaia                                                                             */
/* ------------------------------------------------------------------------------------------ */

EXPORT void TELTENO_RegisterGaiaInitCallback(cb_gaia_init fp)
{
	set_callback(&g.gaia_init, (void *)fp);
}

EXPORT void TELTENO_RegisterGaiaListDatacentersCallback(cb_int_str fp)
{
	set_callback(&g.list_datacenters, (void *)fp);
}

EXPORT void TELTENO_RegisterGetCrmConfigCallback(cb_int_str fp)
{
	set_callback(&g.get_crm_config, (void *)fp);
}

EXPORT void TELTENO_RegisterOsirisImportFriendsResultCallback(cb_int fp)
{
	set_callback(&g.import_friends, (void *)fp);
}

/* The game-campaign config: answered on the next update from campaign.json. */
EXPORT void TELTENO_GetCrmConfig(void)
{
	queue_job(JOB_GET_CRM_CONFIG, 1);
}

/* Compares two dotted versions part by part as numbers ("1.10" is newer than "1.9"); a missing
 * part counts as 0. */
static int compare_versions(const char *a, const char *b)
{
	for (;;) {
		char *end_a, *end_b;
		long x = strtol(a, &end_a, 10), y = strtol(b, &end_b, 10);
		if (x != y)
			return x < y ? -1 : 1;
		if (*end_a != '.' && *end_b != '.')
			return 0;
		a = *end_a == '.' ? end_a + 1 : end_a;
		b = *end_b == '.' ? end_b + 1 : end_b;
	}
}

/* The game's version: "version" in the creation settings (the game config's JSON). Lock held. */
static char *game_version(void)
{
	const char *p = g.settings ? strstr(g.settings, "\"version\"") : NULL;
	if (!p || !(p = strchr(p + strlen("\"version\""), '"')))
		return NULL;
	const char *end = strchr(++p, '"');
	return end ? strndup(p, (size_t)(end - p)) : NULL;
}

/* The store's versions are the file versions.txt in the data folder: a line "latest <version>",
 * and optionally "required <version>", the oldest version still allowed. The game's version older
 * than the required one: a required update (2); older than the latest: an optional one (1);
 * otherwise, or without the file, none (0). */
EXPORT int TELTENO_GetVersionUpdateStatus(void)
{
	lock();
	char *path = data_file(VERSIONS_FILE);
	char *version = game_version();
	unlock();
	char *text = path ? read_file(path, NULL) : NULL;
	int status = UPDATE_NONE;
	char *save_line = NULL;
	for (char *line = (text && version) ? strtok_r(text, "\n", &save_line) : NULL; line; line = strtok_r(NULL, "\n", &save_line)) {
		char key[16], value[64];
		if (sscanf(line, "%15s %63s", key, value) != 2 || compare_versions(version, value) >= 0)
			continue;
		if (strcmp(key, "required") == 0)
			status = UPDATE_REQUIRED;
		else if (strcmp(key, "latest") == 0 && status == UPDATE_NONE)
			status = UPDATE_OPTIONAL;
	}
	log_line("GAIA VersionUpdateStatus %d version=%s", status, S(version));
	free(text);
	free(version);
	free(path);
	return status;
}

/* The Gaia credential: none before Gaia is up, then the local player's, through Facebook when
 * that is signed in. Lock held. */
static char *credential(void)
{
	if (g.status != STATUS_INITIALIZED)
		return NULL;
	return dup_str(g.logged_in[SNS_FACEBOOK] ? "facebook:" LOCAL_PLAYER_ID : "anonymous:" LOCAL_PLAYER_ID);
}

static char *access_token(void)
{
	char *c = credential();
	if (!c)
		return NULL;
	strbuf b = { 0 };
	sb_printf(&b, "token-%s", c);
	free(c);
	return sb_take(&b);
}

EXPORT int TELTENO_GetCredentialBufferSize(void)
{
	return buffer_size_of(made_locked(credential));
}

EXPORT void TELTENO_GetCredential(char *buffer, int size)
{
	give_out(buffer, size, made_locked(credential));
}

EXPORT int TELTENO_GetAccessTokenBufferSize(void)
{
	return buffer_size_of(made_locked(access_token));
}

EXPORT void TELTENO_GetAccessToken(char *buffer, int size)
{
	give_out(buffer, size, made_locked(access_token));
}

static void url_escape(strbuf *b, const char *s)
{
	for (const unsigned char *c = (const unsigned char *)S(s); *c; c++) {
		if ((*c >= 'A' && *c <= 'Z') || (*c >= 'a' && *c <= 'z') || (*c >= '0' && *c <= '9') || strchr("-._~", *c))
			sb_putn(b, (const char *)c, 1);
		else
			sb_printf(b, "%%%02X", *c);
	}
}

/* Answered before it returns: the C# side does not keep the callback's delegate. */
EXPORT void TELTENO_GetAssetURL(const char *asset_name, cb_int_str callback)
{
	if (!callback)
		return;
	if (!asset_name || !*asset_name) {
		callback(GAIA_NOT_FOUND, "");
		return;
	}
	strbuf b = { 0 };
	sb_puts(&b, VENDOR_HOST "/assets/");
	url_escape(&b, asset_name);
	callback(GAIA_SUCCESS, b.p);
	free(b.p);
}

/* The local player has no friends to import; the import itself works when Facebook is signed in. */
EXPORT void TELTENO_OsirisImportFriends(const char *token)
{
	lock();
	cb_int cb = (cb_int)g.import_friends;
	int ok = g.logged_in[SNS_FACEBOOK] && token && *token;
	unlock();
	if (cb)
		cb(ok);
}

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.AdsManager                                                                       */
/* ------------------------------------------------------------------------------------------ */

static const char *ad_type_name(int ad_type)
{
	return ad_type >= 0 && ad_type <= AD_INCENTIVISED ? AD_TYPE_NAMES[ad_type] : "UNKNOWN";
}

/* Writes "ADS <what> <location>"; the two events of the ad come on the next update. */
static int show_ad(const char *what, const char *location, int ad_type, int first_event, int second_event)
{
	log_line("ADS %s %s", what, S(location));
	queue_ad_event(first_event, ad_type, PROVIDER_GLADS, 1, location);
	queue_ad_event(second_event, ad_type, PROVIDER_GLADS, 1, location);
	return ADS_SUCCESS;
}

EXPORT int TELTENO_AdsManager_ShowBanner(const char *location, int pos_x, int pos_y, int anchor)
{
	(void)pos_x;
	(void)pos_y;
	(void)anchor;
	return show_ad("ShowBanner", location, AD_BANNER, AD_CB_LOADED, AD_CB_VIEW);
}

EXPORT int TELTENO_AdsManager_ShowNativeAds(const char *location, unsigned int pos_x, unsigned int pos_y, unsigned int size_x, unsigned int size_y, int render_width, int render_height, const char *layout_name)
{
	(void)pos_x;
	(void)pos_y;
	(void)size_x;
	(void)size_y;
	(void)render_width;
	(void)render_height;
	(void)layout_name;
	return show_ad("ShowNativeAds", location, AD_NATIVE, AD_CB_LOADED, AD_CB_VIEW);
}

/* Shown and closed at once. */
EXPORT int TELTENO_AdsManager_ShowInterstitial(const char *location)
{
	return show_ad("ShowInterstitial", location, AD_INTERSTITIAL, AD_CB_VIEW, AD_CB_FINISHED);
}

/* Updates that a rewarded video plays, between its view and its reward and finish (the game
 * updates the bridge every 0.05 s, so four seconds): the game has opened its loading popup by
 * then, and a countdown running beside the video (the end screen's three seconds) is over. */
#define VIDEO_UPDATES 80

/* Updates between the finish and a reward delivered after it: the game has closed its loading
 * popup by then. */
#define DELIVERY_UPDATES 20

/* Shown at once and watched to the end: view, reward, finish. With waitForDelivery the reward
 * is delivered after the finish, DELIVERY_UPDATES later. */
EXPORT int TELTENO_AdsManager_ShowIncentivized(const char *location, int wait_for_delivery)
{
	log_line("ADS ShowIncentivized %s", S(location));

	queue_ad_event(AD_CB_VIEW, AD_INCENTIVISED, PROVIDER_GLADS, 1, location);
	queue_ad_event(AD_CB_REWARD, AD_INCENTIVISED, PROVIDER_GLADS, 1 + VIDEO_UPDATES + (wait_for_delivery ? DELIVERY_UPDATES : 0), location);
	queue_ad_event(AD_CB_FINISHED, AD_INCENTIVISED, PROVIDER_GLADS, 1 + VIDEO_UPDATES, location);
	return ADS_SUCCESS;
}

EXPORT int TELTENO_AdsManager_HideAd(int ad_type)
{
	log_line("ADS HideAd %s", ad_type_name(ad_type));
	return ADS_SUCCESS;
}

/* Always available; the answer comes through OnAdCheckAdAvailable. */
EXPORT int TELTENO_AdsManager_CheckAdAvailable(int ad_type, const char *location)
{
	log_line("ADS CheckAdAvailable %s", S(location));
	queue_ad_event(AD_CB_CHECK_AVAILABLE, ad_type, AVAILABILITY_AVAILABLE, 1, location);
	return ADS_SUCCESS;
}

EXPORT void TELTENO_AdsManager_Register_OnAdLoaded(cb_int_int_str fp) { set_callback(&g.ads[AD_CB_LOADED], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdView(cb_int_int_str fp) { set_callback(&g.ads[AD_CB_VIEW], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdError(cb_int_int_int_str fp) { set_callback(&g.ads[AD_CB_ERROR], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdClicked(cb_int_int_str fp) { set_callback(&g.ads[AD_CB_CLICKED], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdFinished(cb_int_int_str fp) { set_callback(&g.ads[AD_CB_FINISHED], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdRequest(cb_int_int_str fp) { set_callback(&g.ads[AD_CB_REQUEST], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdChangeProvider(cb_int_int_str fp) { set_callback(&g.ads[AD_CB_CHANGE_PROVIDER], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdCheckAdAvailable(cb_int_int_str fp) { set_callback(&g.ads[AD_CB_CHECK_AVAILABLE], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnIncentivizedAdReward(cb_int_int_int_int_str_str fp) { set_callback(&g.ads[AD_CB_REWARD], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdInGameRedirectTo(cb_int_str fp) { set_callback(&g.ads[AD_CB_REDIRECT], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdHasResumedUserMusic(cb_void fp) { set_callback(&g.ads[AD_CB_RESUMED_MUSIC], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnMRAIDBannerWillExpand(cb_str fp) { set_callback(&g.ads[AD_CB_MRAID_EXPAND], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnAdWillPauseUserMusic(cb_void fp) { set_callback(&g.ads[AD_CB_PAUSE_MUSIC], (void *)fp); }
EXPORT void TELTENO_AdsManager_Register_OnMRAIDBannerWasClosed(cb_str fp) { set_callback(&g.ads[AD_CB_MRAID_CLOSED], (void *)fp); }

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.GLAds                                                                            */
/* ------------------------------------------------------------------------------------------ */

EXPORT void TELTENO_GLAds_SetGameLanguage(const char *iso_code)
{
	(void)iso_code;
}

/* Ads close as soon as they are shown, so there is never one on screen to close. */
EXPORT void TELTENO_GLAds_OnBackPressed(void)
{
	log_line("ADS OnBackPressed");
}

/* ------------------------------------------------------------------------------------------ */
/* OnlineLibs.SocialLib.GLSocialManager                                                        */
/* ------------------------------------------------------------------------------------------ */

static int valid_sns(int sns)
{
	return sns >= SNS_FACEBOOK && sns < SNS_COUNT;
}

static void *social_callback(int sns, int kind)
{
	return valid_sns(sns) ? get_callback(&g.social[sns][kind]) : NULL;
}

static int is_logged_in(int sns)
{
	if (!valid_sns(sns))
		return 0;
	lock();
	int logged = g.logged_in[sns];
	unlock();
	return logged;
}

static void answer_bool(int sns, int kind, int value)
{
	cb_int cb = (cb_int)social_callback(sns, kind);
	if (cb)
		cb(value ? 1 : 0);
}

/* Signs the local player in (1) or out (0); the login-changed callback is told. */
static void sign_in(int sns, int logged)
{
	if (!valid_sns(sns))
		return;
	lock();
	g.logged_in[sns] = logged;
	save_social_store();
	unlock();
	if (logged)
		log_line("SOCIAL Login %s %s", SNS_NAMES[sns], LOCAL_PLAYER_ID);
	else
		log_line("SOCIAL Logout %s", SNS_NAMES[sns]);
	cb_int_str cb = (cb_int_str)social_callback(sns, SOC_LOGIN_CHANGED);
	if (cb)
		cb(logged, "");
}

EXPORT void TELTENO_GLSocialLogin(int sns)
{
	sign_in(sns, 1);
	if (sns == SNS_FACEBOOK)
		answer_bool(sns, SOC_LOGIN_GAIA, 1);
}

EXPORT void TELTENO_GLSocialLogout(int sns)
{
	sign_in(sns, 0);
}

EXPORT void TELTENO_GLSocialAccessToken(int sns)
{
	cb_str cb = (cb_str)social_callback(sns, SOC_ACCESS_TOKEN);
	if (!cb)
		return;
	if (is_logged_in(sns)) {
		strbuf b = { 0 };
		sb_printf(&b, "token-%s:%s", SNS_NAMES[sns], LOCAL_PLAYER_ID);
		cb(b.p);
		free(b.p);
	} else {
		cb("");
	}
}

static void answer_user_field(int sns, int kind, const char *value)
{
	cb_int_str_str cb = (cb_int_str_str)social_callback(sns, kind);
	if (!cb)
		return;
	if (is_logged_in(sns))
		cb(1, value, "");
	else
		cb(0, "", "Not logged in");
}

EXPORT void TELTENO_GLSocialUserId(int sns)
{
	answer_user_field(sns, SOC_USER_ID, LOCAL_PLAYER_ID);
}

EXPORT void TELTENO_GLSocialUserName(int sns)
{
	answer_user_field(sns, SOC_USER_NAME, LOCAL_PLAYER_NAME);
}

/* The local player has no picture. */
EXPORT void TELTENO_GLSocialUserAvatar(int sns)
{
	cb_int_str_str cb = (cb_int_str_str)social_callback(sns, SOC_USER_AVATAR);
	if (cb)
		cb(0, "", is_logged_in(sns) ? "No avatar" : "Not logged in");
}

EXPORT int TELTENO_GLSocialIsLoggedIn(int sns)
{
	return is_logged_in(sns);
}

EXPORT void TELTENO_GLSocialFbShare(const char *msg, const char *link, const char *title, const char *picture, const char *description, const char *action_label, const char *game_name)
{
	(void)msg;
	(void)picture;
	(void)description;
	(void)action_label;
	(void)game_name;
	int ok = is_logged_in(SNS_FACEBOOK);
	char *t = one_line(title);
	log_line("SOCIAL Share %s %s%s", S(link), t, ok ? "" : " (not logged in)");
	free(t);
	cb_int_str cb = (cb_int_str)social_callback(SNS_FACEBOOK, SOC_POST_RESULT);
	if (cb)
		cb(ok, ok ? "" : "Not logged in");
}

/* score: the percentage reached; progress never goes back, except that a posted achievement
 * (kind SOC_POST_ACHIEVEMENT) is at 100. */
static void reach_achievement(int sns, int kind, const char *achievement_id, int score)
{
	int ok = is_logged_in(sns) && achievement_id && *achievement_id;
	if (ok) {
		int percent = score < 0 ? 0 : score > 100 ? 100 : score;
		lock();
		achievement *a = find_achievement(achievement_id, 1);
		if (percent > a->progress || kind == SOC_POST_ACHIEVEMENT)
			a->progress = percent;
		percent = a->progress;
		save_social_store();
		unlock();
		log_line("SOCIAL Achievement %s %d", achievement_id, percent);
	}
	answer_bool(sns, kind, ok);
}

EXPORT void TELTENO_GLSocialPostAchievement(int sns, const char *achievement_id)
{
	reach_achievement(sns, SOC_POST_ACHIEVEMENT, achievement_id, 100);
}

EXPORT void TELTENO_GLSocialChangeAchievement(int sns, const char *achievement_id, int score)
{
	reach_achievement(sns, SOC_CHANGE_ACHIEVEMENT, achievement_id, score);
}

EXPORT void TELTENO_GLSocialResetAchievements(int sns)
{
	int ok = is_logged_in(sns);
	if (ok) {
		lock();
		clear_achievements();
		save_social_store();
		unlock();
		log_line("SOCIAL ResetAchievements");
	}
	answer_bool(sns, SOC_RESET_ACHIEVEMENTS, ok);
}

/* The achievements screen: written as one line, sorted by id. */
EXPORT void TELTENO_GLSocialGetAllAchievements(int sns)
{
	int ok = is_logged_in(sns);
	if (ok) {
		strbuf b = { 0 };
		sb_puts(&b, "SOCIAL Achievements");
		lock();
		if (g.achievement_count > 1)
			qsort(g.achievements, (size_t)g.achievement_count, sizeof *g.achievements, by_achievement_id);
		for (int i = 0; i < g.achievement_count; i++)
			sb_printf(&b, " %s=%d", g.achievements[i].id, g.achievements[i].progress);
		unlock();
		log_line("%s", b.p);
		free(b.p);
	}
	answer_bool(sns, SOC_GET_ALL_ACHIEVEMENTS, ok);
}

/* A leaderboard screen: one line, best score first. Lock held. */
static void leaderboard_line(strbuf *b, leaderboard *lb)
{
	sort_leaderboard(lb, 0);
	sb_printf(b, "SOCIAL Leaderboard %s", lb->id);
	for (int i = 0; i < lb->count; i++) {
		sb_printf(b, " %d:%s=", i + 1, lb->entries[i].display_name);
		sb_number(b, lb->entries[i].score);
	}
}

EXPORT void TELTENO_GLSocialShowLeaderboardById(int sns, const char *leaderboard_id)
{
	int ok = is_logged_in(sns);
	if (ok) {
		strbuf b = { 0 };
		lock();
		leaderboard *lb = find_leaderboard(leaderboard_id, 0);
		if (lb)
			leaderboard_line(&b, lb);
		else
			sb_printf(&b, "SOCIAL Leaderboard %s", S(leaderboard_id));
		unlock();
		log_line("%s", b.p);
		free(b.p);
	}
	answer_bool(sns, SOC_SHOW_LEADERBOARD, ok);
}

/* Keeps the player's best (highest) score. */
EXPORT void TELTENO_GLSocialPostLeaderboardScore(int sns, const char *leaderboard_id, int score)
{
	int ok = is_logged_in(sns) && leaderboard_id && *leaderboard_id;
	if (ok) {
		lock();
		leaderboard *lb = find_leaderboard(leaderboard_id, 1);
		int is_new = find_entry(lb, LOCAL_PLAYER_ID, 0) == NULL;
		lb_entry *e = find_entry(lb, LOCAL_PLAYER_ID, 1);
		set_str(&e->display_name, LOCAL_PLAYER_NAME);
		if (is_new || score > e->score)
			e->score = score;
		save_social_store();
		unlock();
		log_line("SOCIAL Score %s %d", leaderboard_id, score);
	}
	answer_bool(sns, SOC_POST_LEADERBOARD_SCORE, ok);
}

/* All leaderboards, one line each; answered like a leaderboard screen. */
EXPORT void TELTENO_GLSocialGetLeaderboards(int sns)
{
	int ok = is_logged_in(sns);
	if (ok) {
		lock();
		int count = g.leaderboard_count;
		char **lines = calloc((size_t)(count ? count : 1), sizeof *lines);
		for (int i = 0; i < count; i++) {
			strbuf b = { 0 };
			leaderboard_line(&b, &g.leaderboards[i]);
			lines[i] = sb_take(&b);
		}
		unlock();
		for (int i = 0; i < count; i++) {
			log_line("%s", lines[i]);
			free(lines[i]);
		}
		free(lines);
	}
	answer_bool(sns, SOC_SHOW_LEADERBOARD, ok);
}

/* Facebook */
EXPORT int TELTENO_GetFacebookUserIDBufferSize(void)
{
	return is_logged_in(SNS_FACEBOOK) ? (int)sizeof LOCAL_PLAYER_ID : 0;
}

EXPORT int TELTENO_GetFacebookUserID(char *user_id, int buffer_size)
{
	int logged = is_logged_in(SNS_FACEBOOK);
	copy_out(user_id, buffer_size, logged ? LOCAL_PLAYER_ID : "");
	return logged ? 0 : 1;
}

EXPORT void TELTENO_RegisterFbLoginChangedCallback(void *fp) { set_callback(&g.social[SNS_FACEBOOK][SOC_LOGIN_CHANGED], fp); }
EXPORT void TELTENO_RegisterFbLoginGaiaResultCallback(void *fp) { set_callback(&g.social[SNS_FACEBOOK][SOC_LOGIN_GAIA], fp); }
EXPORT void TELTENO_RegisterFbPostResultCallback(void *fp) { set_callback(&g.social[SNS_FACEBOOK][SOC_POST_RESULT], fp); }
EXPORT void TELTENO_RegisterFbUserIdResultCallback(void *fp) { set_callback(&g.social[SNS_FACEBOOK][SOC_USER_ID], fp); }
EXPORT void TELTENO_RegisterFbAccessTokenResultCallback(void *fp) { set_callback(&g.social[SNS_FACEBOOK][SOC_ACCESS_TOKEN], fp); }
EXPORT void TELTENO_RegisterFbUserNameResultCallback(void *fp) { set_callback(&g.social[SNS_FACEBOOK][SOC_USER_NAME], fp); }
EXPORT void TELTENO_RegisterFbUserAvatarResultCallback(void *fp) { set_callback(&g.social[SNS_FACEBOOK][SOC_USER_AVATAR], fp); }

EXPORT void TELTENO_RegisterGCLoginChangedCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_LOGIN_CHANGED], fp); }
EXPORT void TELTENO_RegisterGCUserIdResultCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_USER_ID], fp); }
EXPORT void TELTENO_RegisterGCAccessTokenResultCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_ACCESS_TOKEN], fp); }
EXPORT void TELTENO_RegisterGCGetAllAchievementsCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_GET_ALL_ACHIEVEMENTS], fp); }
EXPORT void TELTENO_RegisterGCPostAchievementCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_POST_ACHIEVEMENT], fp); }
EXPORT void TELTENO_RegisterGCChangeAchievementCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_CHANGE_ACHIEVEMENT], fp); }
EXPORT void TELTENO_RegisterGCResetAchievementsCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_RESET_ACHIEVEMENTS], fp); }
EXPORT void TELTENO_RegisterGCShowLeaderboardByIdCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_SHOW_LEADERBOARD], fp); }
EXPORT void TELTENO_RegisterGCPostLeaderboardScoreCallback(void *fp) { set_callback(&g.social[SNS_GAMECENTER][SOC_POST_LEADERBOARD_SCORE], fp); }

EXPORT void TELTENO_RegisterGameAPILoginChangedCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_LOGIN_CHANGED], fp); }
EXPORT void TELTENO_RegisterGameAPIUserIdResultCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_USER_ID], fp); }
EXPORT void TELTENO_RegisterGameAPIAccessTokenResultCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_ACCESS_TOKEN], fp); }
EXPORT void TELTENO_RegisterGameAPIGetAllAchievementsCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_GET_ALL_ACHIEVEMENTS], fp); }
EXPORT void TELTENO_RegisterGameAPIPostAchievementCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_POST_ACHIEVEMENT], fp); }
EXPORT void TELTENO_RegisterGameAPIChangeAchievementCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_CHANGE_ACHIEVEMENT], fp); }
EXPORT void TELTENO_RegisterGameAPIResetAchievementsCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_RESET_ACHIEVEMENTS], fp); }
EXPORT void TELTENO_RegisterGameAPIShowLeaderboardByIdCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_SHOW_LEADERBOARD], fp); }
EXPORT void TELTENO_RegisterGameAPIPostLeaderboardScoreCallback(void *fp) { set_callback(&g.social[SNS_GAMEAPI][SOC_POST_LEADERBOARD_SCORE], fp); }
