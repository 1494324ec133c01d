/*
 * Stand-in for the native credential API library (msaAuth), which this machine lacks.
 * It exports the six releases (TA_Free and the TA_*_Free of identity, card, app, macro and shortcut)
 * and the two sync calls (TA_Sync_Synchronize, TA_Sync_Free), keeping its own state: object handles
 * that are released once, and sync sessions that hand out their pending objects in batches. Tests and the example create objects and sessions through
 * the TAStub_* functions, which the real library does not have.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define TA_OK 0
#define TA_ERR_INVALID_PARAMETER (-2)
#define TA_ERR_INVALID_HANDLE (-3)
#define TA_ERR_OUT_OF_MEMORY (-4)
#define TA_ERR_INVALID_SESSION (-10)
#define TA_ERR_SYNC_FINISHED (-96)

#define MAX_OBJECTS 256
#define MAX_SESSIONS 16
#define MAX_PENDING 256
#define SYNC_BATCH 2
#define SYNC_CLASS_SUMMARY 0

/* Object kinds, as TAStub_NewObject takes them. */
enum { KIND_CONTEXT = 1, KIND_IDENTITY, KIND_CARD, KIND_APP, KIND_MACRO, KIND_SHORTCUT };

typedef struct { int32_t objClass, total, uploads, downloads, deletes; } TA_SyncClassInfo;
typedef struct { int32_t state; uint32_t flags; int64_t modified; } TA_SyncObjInfo;
typedef struct { int32_t objID, objClass, action, reserved; TA_SyncObjInfo info; int64_t remoteID; } TA_SyncObj;
typedef struct { int32_t count, classCount; TA_SyncObj *objects; TA_SyncClassInfo *classes; } TA_SyncObjArray;

typedef struct { int live; TA_SyncObj pending[MAX_PENDING]; int pendingCount, next; } Session;

static int objects[MAX_OBJECTS]; /* kind of each live handle (index = handle), 0 when free */
static Session sessions[MAX_SESSIONS]; /* session ID = index + 1 */

uint32_t TAStub_NewObject(int32_t kind)
{
    for (uint32_t h = 1; h < MAX_OBJECTS; h++) {
        if (objects[h] == 0) {
            objects[h] = kind;
            return h;
        }
    }
    return 0;
}

static int16_t release(uint32_t handle, int kind)
{
    if (handle == 0 || handle >= MAX_OBJECTS || objects[handle] != kind)
        return TA_ERR_INVALID_HANDLE;
    objects[handle] = 0;
    return TA_OK;
}

int16_t TA_Free(uint32_t context) { return release(context, KIND_CONTEXT); }
int16_t TA_Identity_Free(uint32_t identity) { return release(identity, KIND_IDENTITY); }
int16_t TA_Card_Free(uint32_t card) { return release(card, KIND_CARD); }
int16_t TA_App_Free(uint32_t app) { return release(app, KIND_APP); }
int16_t TA_Macro_Free(uint32_t macro) { return release(macro, KIND_MACRO); }
int16_t TA_Shortcut_Free(uint32_t shortcut) { return release(shortcut, KIND_SHORTCUT); }

uint32_t TAStub_SyncOpen(void)
{
    for (uint32_t i = 0; i < MAX_SESSIONS; i++) {
        if (!sessions[i].live) {
            memset(&sessions[i], 0, sizeof(Session));
            sessions[i].live = 1;
            return i + 1;
        }
    }
    return 0;
}

static Session *find_session(uint32_t session)
{
    if (session == 0 || session > MAX_SESSIONS || !sessions[session - 1].live)
        return NULL;
    return &sessions[session - 1];
}

int16_t TAStub_SyncAdd(uint32_t session, int32_t objID, int32_t objClass, int32_t action, int32_t state, uint32_t flags)
{
    Session *s = find_session(session);
    if (s == NULL)
        return TA_ERR_INVALID_SESSION;
    if (s->pendingCount == MAX_PENDING)
        return TA_ERR_OUT_OF_MEMORY;
    TA_SyncObj *obj = &s->pending[s->pendingCount++];
    memset(obj, 0, sizeof(TA_SyncObj));
    obj->objID = objID;
    obj->objClass = objClass;
    obj->action = action;
    obj->info.state = state;
    obj->info.flags = flags;
    return TA_OK;
}

static void clear_batch(TA_SyncObjArray *array)
{
    free(array->objects);
    free(array->classes);
    memset(array, 0, sizeof(TA_SyncObjArray));
}

static void count(TA_SyncClassInfo *info, const TA_SyncObj *obj)
{
    info->total++;
    if (obj->action == 1) info->uploads++;
    else if (obj->action == 2) info->downloads++;
    else if (obj->action == 3) info->deletes++;
}

/* Hands the next batch of pending objects to the caller's array; TA_ERR_SYNC_FINISHED when none remain. */
int16_t TA_Sync_Synchronize(uint32_t session, TA_SyncObjArray *array)
{
    Session *s = find_session(session);
    if (s == NULL)
        return TA_ERR_INVALID_SESSION;
    if (array == NULL)
        return TA_ERR_INVALID_PARAMETER;
    clear_batch(array);
    int n = s->pendingCount - s->next;
    if (n <= 0)
        return TA_ERR_SYNC_FINISHED;
    if (n > SYNC_BATCH)
        n = SYNC_BATCH;
    array->objects = malloc(n * sizeof(TA_SyncObj));
    array->classes = calloc(n + 1, sizeof(TA_SyncClassInfo));
    if (array->objects == NULL || array->classes == NULL) {
        clear_batch(array);
        return TA_ERR_OUT_OF_MEMORY;
    }
    memcpy(array->objects, &s->pending[s->next], n * sizeof(TA_SyncObj));
    s->next += n;
    array->count = n;
    array->classCount = 1;
    array->classes[0].objClass = SYNC_CLASS_SUMMARY;
    for (int i = 0; i < n; i++) {
        const TA_SyncObj *obj = &array->objects[i];
        int c = 1;
        while (c < array->classCount && array->classes[c].objClass != obj->objClass)
            c++;
        if (c == array->classCount) {
            array->classes[c].objClass = obj->objClass;
            array->classCount++;
        }
        count(&array->classes[0], obj);
        count(&array->classes[c], obj);
    }
    return (int16_t)n;
}

/* Ends the session and releases the batch held in array, if one is given. */
int16_t TA_Sync_Free(uint32_t session, TA_SyncObjArray *array)
{
    Session *s = find_session(session);
    if (s == NULL)
        return TA_ERR_INVALID_SESSION;
    if (array != NULL)
        clear_batch(array);
    s->live = 0;
    return TA_OK;
}
