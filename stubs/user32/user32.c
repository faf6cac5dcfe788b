/*
 * Stand-in for Windows' user32.dll under Mono, which has no window manager of Windows.
 * Only GetClassName, which DocumentCreator calls: it answers the class a window was created
 * with, the ClassName of the CreateParams of the Windows Forms Control whose handle it is.
 * Built into libuser32.so, which Mono loads for "user32.dll" from beside the calling assembly.
 * The Mono runtime functions come from the running mono process.
 */
#include <string.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/object.h>

static MonoObject *get_property(MonoObject *obj, const char *name)
{
	MonoObject *exc = NULL, *value;
	MonoProperty *prop = mono_class_get_property_from_name(mono_object_get_class(obj), name);
	MonoMethod *getter;
	if (!prop)
		return NULL;
	getter = mono_object_get_virtual_method(obj, mono_property_get_get_method(prop));
	value = mono_runtime_invoke(getter, obj, NULL, &exc);
	return exc ? NULL : value;
}

int GetClassName(void *hwnd, char *buf, int max)
{
	MonoImage *forms = mono_image_loaded("System.Windows.Forms");
	MonoClass *control_class;
	MonoMethod *from_handle;
	MonoObject *exc = NULL, *control, *params, *name = NULL;
	void *args[1] = { &hwnd };
	char *utf8;
	int len = 0;

	if (max > 0)
		buf[0] = 0;
	if (!forms || max <= 0)
		return 0;
	control_class = mono_class_from_name(forms, "System.Windows.Forms", "Control");
	from_handle = mono_class_get_method_from_name(control_class, "FromHandle", 1);
	control = mono_runtime_invoke(from_handle, NULL, args, &exc);
	if (exc || !control || !(params = get_property(control, "CreateParams"))
		|| !(name = get_property(params, "ClassName")))
		return 0;
	utf8 = mono_string_to_utf8((MonoString *) name);
	len = strlen(utf8);
	if (len > max - 1)
		len = max - 1;
	memcpy(buf, utf8, len);
	buf[len] = 0;
	mono_free(utf8);
	return len;
}
