/*
 * Stand-in for the Windows kernel32 calls that the program makes to describe a drive
 * (GetDriveType in the folder tree, GetVolumeInformation in the catalogue's loader).
 * Windows is a host these machines lack: here both are answered from the Linux mount table.
 * Built into bin/libkernel32.so, which Mono loads for [DllImport("kernel32")].
 */
#include <stdio.h>
#include <string.h>
#include <stdint.h>
#include <mntent.h>
#include <sys/statvfs.h>

#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_FIXED       3
#define DRIVE_REMOTE      4
#define DRIVE_CDROM       5
#define DRIVE_RAMDISK     6

#define FILE_CASE_SENSITIVE_SEARCH 0x1
#define FILE_CASE_PRESERVED_NAMES  0x2

/* The mount whose folder is the longest prefix of path: its file system type and device. */
static int find_mount(const char *path, char *type, size_t typeSize, char *device, size_t deviceSize)
{
	FILE *mounts = setmntent("/proc/mounts", "r");
	struct mntent *m;
	size_t best = 0;
	int found = 0;

	if (mounts == NULL)
		return 0;
	while ((m = getmntent(mounts)) != NULL) {
		size_t len = strlen(m->mnt_dir);
		int prefix = strncmp(path, m->mnt_dir, len) == 0 &&
			(len == 1 || path[len] == '\0' || path[len] == '/');
		if (prefix && len >= best) {
			best = len;
			snprintf(type, typeSize, "%s", m->mnt_type);
			snprintf(device, deviceSize, "%s", m->mnt_fsname);
			found = 1;
		}
	}
	endmntent(mounts);
	return found;
}

int GetDriveType(const char *path)
{
	struct statvfs st;
	char type[64] = "", device[256] = "";

	if (path == NULL || statvfs(path, &st) != 0)
		return DRIVE_NO_ROOT_DIR;
	find_mount(path, type, sizeof type, device, sizeof device);
	if (!strncmp(type, "nfs", 3) || !strcmp(type, "cifs") || !strcmp(type, "smb3") || !strncmp(type, "fuse.sshfs", 10))
		return DRIVE_REMOTE;
	if (!strcmp(type, "iso9660") || !strcmp(type, "udf"))
		return DRIVE_CDROM;
	if (!strcmp(type, "tmpfs") || !strcmp(type, "ramfs"))
		return DRIVE_RAMDISK;
	return DRIVE_FIXED;
}

long GetVolumeInformation(const char *root, char *volumeName, uint32_t volumeNameSize,
	uint32_t *serialNumber, uint32_t *maxComponentLength, uint32_t *flags,
	char *fileSystemName, uint32_t fileSystemNameSize)
{
	struct statvfs st;
	char type[64] = "", device[256] = "";
	const char *label;

	if (root == NULL || statvfs(root, &st) != 0)
		return 0;
	find_mount(root, type, sizeof type, device, sizeof device);
	/* the volume is named after its device, e.g. "sda1" for /dev/sda1 */
	label = strrchr(device, '/') ? strrchr(device, '/') + 1 : device;
	if (volumeName != NULL && volumeNameSize > 0)
		snprintf(volumeName, volumeNameSize, "%s", label);
	if (fileSystemName != NULL && fileSystemNameSize > 0)
		snprintf(fileSystemName, fileSystemNameSize, "%s", type);
	if (serialNumber != NULL)
		*serialNumber = (uint32_t)st.f_fsid;
	if (maxComponentLength != NULL)
		*maxComponentLength = (uint32_t)st.f_namemax;
	if (flags != NULL)
		*flags = FILE_CASE_SENSITIVE_SEARCH | FILE_CASE_PRESERVED_NAMES;
	return 1;
}
