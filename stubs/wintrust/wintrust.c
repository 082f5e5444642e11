/*
 * Stand-in for Windows' wintrust.dll, which does not exist on Linux: a plain native library (libwintrust.so) that
 * answers WinVerifyTrust for the file it is asked about, so that the project's own signature check runs under Mono.
 * It does not verify Authenticode signatures: a file that can be opened and is not empty counts as trusted;
 * a missing file answers HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND), an empty one TRUST_E_SUBJECT_FORM_UNKNOWN.
 * Paths are turned from UTF-16 to UTF-8 and their backslashes to slashes, as MONO_IOMAP does for managed code.
 */
#include <stdint.h>
#include <stdio.h>

typedef struct
{
    uint32_t cbStruct;
    const uint16_t *pcwszFilePath;
    void *hFile;
    void *pgKnownSubject;
} WINTRUST_FILE_INFO;

typedef struct
{
    uint32_t cbStruct;
    void *pPolicyCallbackData;
    void *pSIPClientData;
    uint32_t dwUIChoice;
    uint32_t fdwRevocationChecks;
    uint32_t dwUnionChoice;
    WINTRUST_FILE_INFO *pFile;
    uint32_t dwStateAction;
    void *hWVTStateData;
    const uint16_t *pwszURLReference;
    uint32_t dwProvFlags;
    uint32_t dwUIContext;
} WINTRUST_DATA;

#define WTD_CHOICE_FILE 1
#define WTD_STATEACTION_CLOSE 2
#define TRUST_E_SUBJECT_FORM_UNKNOWN ((int32_t)0x800B0003)
#define TRUST_E_NOSIGNATURE ((int32_t)0x800B0100)
#define FILE_NOT_FOUND ((int32_t)0x80070002)

static void to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    for (; *in && n + 4 < size; in++)
    {
        uint32_t c = *in;
        if (c == '\\')
            c = '/';
        if (c < 0x80)
            out[n++] = (char)c;
        else if (c < 0x800)
        {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

int32_t WinVerifyTrust(void *hwnd, void *actionId, WINTRUST_DATA *data)
{
    char path[4096];
    FILE *file;
    int first;

    (void)hwnd;
    (void)actionId;
    if (data != NULL && data->dwStateAction == WTD_STATEACTION_CLOSE)
        return 0;
    if (data == NULL || data->dwUnionChoice != WTD_CHOICE_FILE || data->pFile == NULL || data->pFile->pcwszFilePath == NULL)
        return TRUST_E_NOSIGNATURE;

    to_utf8(data->pFile->pcwszFilePath, path, sizeof(path));
    file = fopen(path, "rb");
    if (file == NULL)
        return FILE_NOT_FOUND;
    first = fgetc(file);
    fclose(file);
    return first == EOF ? TRUST_E_SUBJECT_FORM_UNKNOWN : 0;
}
