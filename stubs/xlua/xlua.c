// Stand-in for the game's native plug-in "xlua", written from this project's callers.
// lua_* come from liblua5.3 and LZ4_* from liblz4 (both linked in); this file adds what they lack.
#include <lua.h>
#include <lauxlib.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <sys/stat.h>

/* C# functions run inside this closure; an error they report (luaL_error on the C# side) is
   raised here, after the managed frame has returned, so no longjmp crosses managed code. */
static __thread int cs_error;

int xlua_csharp_error(lua_State *L, const char *msg)
{
    luaL_where(L, 1);
    lua_pushstring(L, msg);
    lua_concat(L, 2);
    cs_error = 1;
    return 0;
}

static int cs_call(lua_State *L)
{
    lua_CFunction f = (lua_CFunction)lua_touserdata(L, lua_upvalueindex(1));
    int n = f(L);
    if (cs_error)
    {
        cs_error = 0;
        return lua_error(L);
    }
    return n;
}

void xlua_push_csfunction(lua_State *L, lua_CFunction f)
{
    lua_pushlightuserdata(L, (void *)f);
    lua_pushcclosure(L, cs_call, 1);
}

/* Member lookup of C# objects and class tables. __index upvalues: methods, getters, fallback;
   __newindex upvalues: setters, fallback. A getter gets (self), a setter (self, value). */
static int gen_index(lua_State *L)
{
    if (lua_istable(L, lua_upvalueindex(1)))
    {
        lua_pushvalue(L, 2);
        if (lua_rawget(L, lua_upvalueindex(1)) != LUA_TNIL)
            return 1;
        lua_pop(L, 1);
    }
    lua_pushvalue(L, 2);
    if (lua_rawget(L, lua_upvalueindex(2)) != LUA_TNIL)
    {
        lua_pushvalue(L, 1);
        lua_call(L, 1, 1);
        return 1;
    }
    lua_pop(L, 1);
    if (lua_isnil(L, lua_upvalueindex(3)))
        return luaL_error(L, "cannot find member '%s'", luaL_tolstring(L, 2, NULL));
    lua_pushvalue(L, lua_upvalueindex(3));
    lua_pushvalue(L, 1);
    lua_pushvalue(L, 2);
    lua_call(L, 2, 1);
    return 1;
}

static int gen_newindex(lua_State *L)
{
    lua_pushvalue(L, 2);
    if (lua_rawget(L, lua_upvalueindex(1)) != LUA_TNIL)
    {
        lua_pushvalue(L, 1);
        lua_pushvalue(L, 3);
        lua_call(L, 2, 0);
        return 0;
    }
    lua_pop(L, 1);
    if (lua_isnil(L, lua_upvalueindex(2)))
        return luaL_error(L, "cannot set member '%s'", luaL_tolstring(L, 2, NULL));
    lua_pushvalue(L, lua_upvalueindex(2));
    lua_insert(L, 1);
    lua_call(L, 3, 0);
    return 0;
}

void xlua_gen_indexer(lua_State *L) { lua_pushcclosure(L, gen_index, 3); }
void xlua_gen_newindexer(lua_State *L) { lua_pushcclosure(L, gen_newindex, 2); }

/* C# objects: a userdata holding the object's slot in the translator, with a marked metatable. */
static const char cs_tag = 0;

void xlua_markcsmeta(lua_State *L, int idx)
{
    idx = lua_absindex(L, idx);
    lua_pushboolean(L, 1);
    lua_rawsetp(L, idx, &cs_tag);
}

void xlua_pushcsobj(lua_State *L, int key, int meta_ref)
{
    *(int *)lua_newuserdata(L, sizeof(int)) = key;
    lua_rawgeti(L, LUA_REGISTRYINDEX, meta_ref);
    lua_setmetatable(L, -2);
}

int xlua_tocsobj(lua_State *L, int idx)
{
    int key = -1;
    idx = lua_absindex(L, idx);
    if (lua_type(L, idx) == LUA_TUSERDATA && lua_getmetatable(L, idx))
    {
        if (lua_rawgetp(L, -1, &cs_tag) == LUA_TBOOLEAN)
            key = *(int *)lua_touserdata(L, idx);
        lua_pop(L, 2);
    }
    return key;
}

lua_State *xlua_mainthread(lua_State *L)
{
    lua_rawgeti(L, LUA_REGISTRYINDEX, LUA_RIDX_MAINTHREAD);
    lua_State *m = lua_tothread(L, -1);
    lua_pop(L, 1);
    return m;
}

/* Small helpers the generated code calls. The p* ones run protected and return the status. */
int xlua_tointeger(lua_State *L, int idx) { return (int)lua_tointeger(L, idx); }
void xlua_pushinteger(lua_State *L, int n) { lua_pushinteger(L, n); }
void xlua_pushasciistring(lua_State *L, const char *s) { lua_pushstring(L, s); }

int xlua_is_eq_str(lua_State *L, int idx, const char *s, int len)
{
    size_t n;
    const char *v;
    if (lua_type(L, idx) != LUA_TSTRING)
        return 0;
    v = lua_tolstring(L, idx, &n);
    return n == (size_t)len && memcmp(v, s, n) == 0;
}

static int do_gettable(lua_State *L) { lua_gettable(L, 1); return 1; }
static int do_settable(lua_State *L) { lua_settable(L, 1); return 0; }
static int do_setglobal(lua_State *L) { lua_pushvalue(L, 2); lua_setglobal(L, lua_tostring(L, 1)); return 0; }

int xlua_pgettable(lua_State *L, int idx)
{
    idx = lua_absindex(L, idx);
    lua_pushcfunction(L, do_gettable);
    lua_pushvalue(L, idx);
    lua_rotate(L, -3, -1);
    return lua_pcall(L, 2, 1, 0);
}

int xlua_psettable(lua_State *L, int idx)
{
    idx = lua_absindex(L, idx);
    lua_pushcfunction(L, do_settable);
    lua_pushvalue(L, idx);
    lua_rotate(L, -4, 2);
    return lua_pcall(L, 3, 0, 0);
}

int xlua_setglobal(lua_State *L, const char *name)
{
    lua_pushcfunction(L, do_setglobal);
    lua_pushstring(L, name);
    lua_rotate(L, -3, -1);
    return lua_pcall(L, 2, 0, 0);
}

/* No network in this build: the loop never has an event to report. */
int lua_netloop(lua_State *L) { (void)L; return 0; }

/* Allocation log hooks: the game hands in (or clears) its callbacks; stock Lua has no place to
   call them from, so they are only kept. */
static void *hook_alloctab, *hook_rehashtab, *hook_allocstring, *hook_allocclosure, *hook_allocudata;
void lua_logalloctab(void *f) { hook_alloctab = f; }
void lua_logrehashtab(void *f) { hook_rehashtab = f; }
void lua_logallocstring(void *f) { hook_allocstring = f; }
void lua_logallocclosure(void *f) { hook_allocclosure = f; }
void lua_logallocudata(void *f) { hook_allocudata = f; }

/* A string buffer filled outside Lua, then pushed as a Lua string (which frees the buffer). */
typedef struct { size_t len; } tstr_head;

void *lua_newtstr(lua_State *L, int size)
{
    tstr_head *h = malloc(sizeof(tstr_head) + size + 1);
    (void)L;
    h->len = size;
    ((char *)(h + 1))[size] = 0;
    return h;
}

char *lua_tstr2str(void *t) { return (char *)((tstr_head *)t + 1); }

void lua_pushtstr(lua_State *L, void *t)
{
    lua_pushlstring(L, lua_tstr2str(t), ((tstr_head *)t)->len);
    free(t);
}

/* File interface (fsni) over stdio. Open mode bit 0x1 writes, otherwise reads. */
void *fsni_alloc(int size) { return malloc(size > 0 ? size : 1); }
void fsni_free(void *p) { free(p); }
void *fsni_open(const char *path, int mode) { return fopen(path, (mode & 1) ? "wb" : "rb"); }
int fsni_read(FILE *f, void *buf, int count) { return (int)fread(buf, 1, count, f); }
int fsni_write(FILE *f, const void *buf, int count) { return (int)fwrite(buf, 1, count, f); }
int fsni_close(FILE *f) { return fclose(f); }
int fsni_remove(const char *path) { return remove(path); }
int fsni_rename(const char *from, const char *to) { return rename(from, to); }

int fsni_size(FILE *f)
{
    long n;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    return (int)n;
}

int fsni_exists(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 && S_ISREG(st.st_mode);
}

static FILE *log_file;
static pthread_mutex_t log_lock = PTHREAD_MUTEX_INITIALIZER;

/* Appends one line (len < 0: up to the terminating zero) to the log file, opened on first use. */
int fsni_log(const char *path, const char *msg, int len)
{
    int ok = 0;
    pthread_mutex_lock(&log_lock);
    if (!log_file)
        log_file = fopen(path, "ab");
    if (log_file)
    {
        fwrite(msg, 1, len < 0 ? strlen(msg) : (size_t)len, log_file);
        fputc('\n', log_file);
        fflush(log_file);
        ok = 1;
    }
    pthread_mutex_unlock(&log_lock);
    return ok;
}

void fsni_destroy(void)
{
    pthread_mutex_lock(&log_lock);
    if (log_file)
        fclose(log_file);
    log_file = NULL;
    pthread_mutex_unlock(&log_lock);
}
