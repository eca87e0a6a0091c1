/* Stand-in for the Windows open-file dialog (comdlg32 GetOpenFileName): the chosen file is the one named by PICKER_FILE. */
#include <stdlib.h>
#include <string.h>

/* The OPENFILENAME record as WindowDll's OpenFileName class marshals it (strings as UTF-8 char*). */
typedef struct
{
    int structSize;
    void *dlgOwner;
    void *instance;
    char *filter;
    char *customFilter;
    int maxCustFilter;
    int filterIndex;
    char *file;
    int maxFile;
    char *fileTitle;
    int maxFileTitle;
    char *initialDir;
    char *title;
    int flags;
    short fileOffset;
    short fileExtension;
    char *defExt;
    void *custData;
    void *hook;
    char *templateName;
    void *reservedPtr;
    int reservedInt;
    int flagsEx;
} OpenFileName;

/* Copies PICKER_FILE into ofn->file (at most maxFile bytes with the terminator) and returns 1; returns 0 when none is chosen. */
int GetOpenFileName(OpenFileName *ofn)
{
    const char *chosen = getenv("PICKER_FILE");
    if (chosen == NULL || chosen[0] == '\0' || ofn->file == NULL || ofn->maxFile <= 0)
        return 0;
    strncpy(ofn->file, chosen, ofn->maxFile - 1);
    ofn->file[ofn->maxFile - 1] = '\0';
    return 1;
}
