/*
 * Stand-in for the Windows Simple MAPI call of the e-mail export's "send via MS Outlook" choice
 * (MAPISendMail, which hands the message to the mail program). The mail program is a host these
 * machines lack: here the message is put into the user's outbox folder, as ~/Outbox/messageN/
 * holding message.txt (recipients, subject, text) and a copy of each attached file.
 * Built into bin/libMAPI32.DLL.so, the name Mono probes for [DllImport("MAPI32.DLL")].
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/stat.h>

#define SUCCESS_SUCCESS   0
#define MAPI_E_FAILURE    2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11

typedef struct {
	int ulReserved;
	int ulRecipClass; /* 1 To, 2 Cc, 3 Bcc */
	char *lpszName;
	char *lpszAddress;
	int ulEIDSize;
	void *lpEntryID;
} MapiRecipDesc;

typedef struct {
	int ulReserved;
	int flFlags;
	int nPosition;
	char *lpszPathName;
	char *lpszFileName;
	void *lpFileType;
} MapiFileDesc;

typedef struct {
	int ulReserved;
	char *lpszSubject;
	char *lpszNoteText;
	char *lpszMessageType;
	char *lpszDateReceived;
	char *lpszConversationID;
	int flFlags;
	MapiRecipDesc *lpOriginator;
	int nRecipCount;
	MapiRecipDesc *lpRecips;
	int nFileCount;
	MapiFileDesc *lpFiles;
} MapiMessage;

/* Copies the file from to the folder dir under the name name; zero on failure. */
static int copy(const char *from, const char *dir, const char *name)
{
	char path[8800], buffer[65536];
	FILE *in, *out;
	size_t n;

	snprintf(path, sizeof path, "%s/%s", dir, name);
	in = fopen(from, "rb");
	if (in == NULL)
		return 0;
	out = fopen(path, "wb");
	if (out == NULL) {
		fclose(in);
		return 0;
	}
	while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
		fwrite(buffer, 1, n, out);
	fclose(in);
	return fclose(out) == 0;
}

static void recipients(FILE *out, const char *header, MapiMessage *m, int recipClass)
{
	int i, first = 1;

	for (i = 0; i < m->nRecipCount; i++) {
		MapiRecipDesc *r = &m->lpRecips[i];
		if (r->ulRecipClass != recipClass)
			continue;
		fprintf(out, "%s%s", first ? header : ", ", r->lpszName ? r->lpszName : "");
		first = 0;
	}
	if (!first)
		fprintf(out, "\n");
}

int MAPISendMail(void *session, void *hwnd, MapiMessage *m, int flags, int reserved)
{
	char dir[4400], path[4400], file[4096];
	const char *home = getenv("HOME");
	FILE *out;
	struct stat st;
	int i, n;

	if (m == NULL || home == NULL)
		return MAPI_E_FAILURE;
	for (i = 0; i < m->nFileCount; i++) {
		char *p;
		snprintf(file, sizeof file, "%s", m->lpFiles[i].lpszPathName ? m->lpFiles[i].lpszPathName : "");
		for (p = file; *p; p++)
			if (*p == '\\')
				*p = '/';
		if (stat(file, &st) != 0)
			return MAPI_E_ATTACHMENT_NOT_FOUND;
	}
	snprintf(dir, sizeof dir, "%s/Outbox", home);
	mkdir(dir, 0755);
	for (n = 1; ; n++) {
		snprintf(path, sizeof path, "%s/message%d", dir, n);
		if (mkdir(path, 0755) == 0)
			break;
		if (stat(path, &st) != 0)
			return MAPI_E_FAILURE;
	}
	snprintf(dir, sizeof dir, "%s", path);
	snprintf(path, sizeof path, "%s/message.txt", dir);
	out = fopen(path, "w");
	if (out == NULL)
		return MAPI_E_FAILURE;
	recipients(out, "To: ", m, 1);
	recipients(out, "Cc: ", m, 2);
	recipients(out, "Bcc: ", m, 3);
	fprintf(out, "Subject: %s\n", m->lpszSubject ? m->lpszSubject : "");
	for (i = 0; i < m->nFileCount; i++) {
		char *p, *name;
		snprintf(file, sizeof file, "%s", m->lpFiles[i].lpszPathName);
		for (p = file; *p; p++)
			if (*p == '\\')
				*p = '/';
		name = m->lpFiles[i].lpszFileName ? m->lpFiles[i].lpszFileName : (strrchr(file, '/') ? strrchr(file, '/') + 1 : file);
		fprintf(out, "Attachment: %s\n", name);
		if (!copy(file, dir, name)) {
			fclose(out);
			return MAPI_E_FAILURE;
		}
	}
	fprintf(out, "\n%s\n", m->lpszNoteText ? m->lpszNoteText : "");
	fclose(out);
	return SUCCESS_SUCCESS;
}
