/* Stand-in for the "Microsoft Access Driver (*.mdb)" ODBC driver: a shim over Debian's SQLite ODBC driver
 * (libsqliteodbc), which it is linked against, so that every ODBC call but one goes straight to it. The
 * .mdb file is a SQLite database. SQLDriverConnect turns the Access driver's DBQ=<file> into the SQLite
 * driver's Database=<file>, with the Windows path's backslashes made into slashes, and adds NoCreat=1: as with
 * Access, a missing file is an error, not a new database. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sql.h>
#include <sqlext.h>

typedef SQLRETURN (*driver_connect)(SQLHDBC, SQLHWND, SQLCHAR *, SQLSMALLINT, SQLCHAR *, SQLSMALLINT,
                                    SQLSMALLINT *, SQLUSMALLINT);

SQLRETURN SQL_API SQLDriverConnect(SQLHDBC hdbc, SQLHWND hwnd, SQLCHAR *in, SQLSMALLINT in_n, SQLCHAR *out,
                                   SQLSMALLINT out_max, SQLSMALLINT *out_n, SQLUSMALLINT completion)
{
    size_t n = in_n == SQL_NTS ? strlen((char *)in) : (size_t)in_n;
    char *text = malloc(n + 32), *at = text, *dbq = 0;
    driver_connect real = (driver_connect)dlsym(dlopen(SQLITE_DRIVER, RTLD_LAZY), "SQLDriverConnect");
    SQLRETURN result;
    memcpy(text, in, n);
    text[n] = 0;
    for (; *at; at++)                   /* the DBQ key at the start or after a ';' */
        if ((at == text || at[-1] == ';' || at[-1] == ' ') && strncasecmp(at, "DBQ=", 4) == 0) { dbq = at; break; }
    if (dbq)
    {
        memmove(dbq + 9, dbq + 4, strlen(dbq + 4) + 1);
        memcpy(dbq, "Database=", 9);
        for (at = dbq + 9; *at && *at != ';'; at++)
            if (*at == '\\') *at = '/';
    }
    strcat(text, ";NoCreat=1");
    result = real(hdbc, hwnd, (SQLCHAR *)text, SQL_NTS, out, out_max, out_n, completion);
    free(text);
    return result;
}
