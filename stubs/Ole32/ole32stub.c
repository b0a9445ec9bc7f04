/* Stands in for the OS's COM library (ole32.dll), which Mono on Linux lacks: the one call the
 * programs make, CoRegisterMessageFilter. It keeps the thread's message filter (one per process
 * here; there are no other apartments) and hands back the one it replaces, as COM does: the new
 * filter is AddRef'ed, the old one goes to the caller (or is Released when the caller does not
 * want it). No COM call ever crosses apartments here, so no filter is ever asked anything.
 * Built into bin/libole32stub.so by the build; a program maps Ole32.dll to it with a dllmap. */
#include <stddef.h>

typedef struct IUnknown IUnknown;
typedef struct IUnknownVtbl {
	long (*QueryInterface)(IUnknown *self, const void *iid, void **object);
	unsigned long (*AddRef)(IUnknown *self);
	unsigned long (*Release)(IUnknown *self);
} IUnknownVtbl;
struct IUnknown { const IUnknownVtbl *lpVtbl; };

static IUnknown *current;

long CoRegisterMessageFilter(IUnknown *filter, IUnknown **old)
{
	if (filter != NULL)
		filter->lpVtbl->AddRef(filter);
	if (old != NULL)
		*old = current;
	else if (current != NULL)
		current->lpVtbl->Release(current);
	current = filter;
	return 0;
}
