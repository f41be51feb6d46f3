/*
 * STAND-IN for Windows' kernel32 (LoadLibrary, GetProcAddress, FreeLibrary) and for Simple MAPI
 * (MAPILogon, MAPISendMail, MAPILogoff) of MAPI32.DLL, on a host that has neither. The build
 * makes libwinapi.so beside the program, whose App.config maps kernel32.dll to it for Mono.
 * LoadLibrary("MAPI32.DLL") returns this library itself; MAPISendMail appends each message to
 * the file named by the environment variable MAPI_OUTBOX and fails when it is unset.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <strings.h>

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_CC 2

typedef struct
{
	uint32_t ulReserved;
	uint32_t ulRecipClass;
	char *lpszName;
	char *lpszAddress;
	uint32_t ulEIDSize;
	void *lpEntryID;
} MapiRecipDesc;

typedef struct
{
	uint32_t ulReserved;
	char *lpszSubject;
	char *lpszNoteText;
	char *lpszMessageType;
	char *lpszDateReceived;
	char *lpszConversationID;
	uint32_t flFlags;
	MapiRecipDesc *lpOriginator;
	uint32_t nRecipCount;
	MapiRecipDesc *lpRecips;
	uint32_t nFileCount;
	void *lpFiles;
} MapiMessage;

void *LoadLibrary(const char *name)
{
	Dl_info self;

	if (strcasecmp(name, "MAPI32.DLL") != 0)
		return dlopen(name, RTLD_NOW);
	if (dladdr((void *)LoadLibrary, &self) == 0)
		return NULL;
	return dlopen(self.dli_fname, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
	return dlsym(module, name);
}

int FreeLibrary(void *module)
{
	return dlclose(module) == 0;
}

uint32_t MAPILogon(uintptr_t uiParam, char *profileName, char *password, uint32_t flags, uint32_t reserved, uintptr_t *session)
{
	*session = 1;
	return SUCCESS_SUCCESS;
}

uint32_t MAPISendMail(uintptr_t session, uintptr_t uiParam, MapiMessage *message, uint32_t flags, uint32_t reserved)
{
	const char *outbox = getenv("MAPI_OUTBOX");
	FILE *file;
	uint32_t n;

	if (outbox == NULL || *outbox == '\0' || (file = fopen(outbox, "a")) == NULL)
		return MAPI_E_FAILURE;
	for (n = 0; n < message->nRecipCount; n++)
	{
		MapiRecipDesc *recip = &message->lpRecips[n];
		fprintf(file, "%s: %s <%s>\n", recip->ulRecipClass == MAPI_CC ? "Cc" : "To",
			recip->lpszName ? recip->lpszName : "", recip->lpszAddress ? recip->lpszAddress : "");
	}
	fprintf(file, "Subject: %s\n\n%s\n.\n", message->lpszSubject ? message->lpszSubject : "",
		message->lpszNoteText ? message->lpszNoteText : "");
	fclose(file);
	return SUCCESS_SUCCESS;
}

uint32_t MAPILogoff(uintptr_t session, uintptr_t uiParam, uint32_t flags, uint32_t reserved)
{
	return SUCCESS_SUCCESS;
}
