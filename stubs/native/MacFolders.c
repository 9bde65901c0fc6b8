/* Stand-in for the native MacFolders library: the user's downloads folder on this machine
   ($HOME/Downloads, or the temp folder without a home), as a string the caller frees. */
#include <stdlib.h>
#include <string.h>

char *getDownloadsPath(void)
{
    const char *home = getenv("HOME");
    const char *base = home != NULL && home[0] != '\0' ? home : "/tmp";
    const char *suffix = "/Downloads";
    char *path = malloc(strlen(base) + strlen(suffix) + 1);
    strcpy(path, base);
    strcat(path, suffix);
    return path;
}
