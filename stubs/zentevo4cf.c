/*
 * Stand-in for the maker's native helper zentevo4cf.dll, built as libzentevo4cf.so for
 * DllImport("zentevo4cf.dll"). Only ZentevoDisplayLastError, the one export the project calls:
 * there is no message box to show here, so the error goes to standard error as a line, and the
 * answer is the default button of the box that the style asks for.
 */
#include <stdint.h>
#include <stdio.h>

int ZentevoDisplayLastError(int hresult, const uint16_t *caption, int type, int showCode)
{
	/* the buttons of MB_OK, MB_OKCANCEL, MB_ABORTRETRYIGNORE, MB_YESNOCANCEL, MB_YESNO, MB_RETRYCANCEL */
	static const int buttons[6][3] = { { 1 }, { 1, 2 }, { 3, 4, 5 }, { 6, 7, 2 }, { 6, 7 }, { 4, 2 } };
	int set = type & 0xF;
	int defaultButton = (type >> 8) & 0xF;

	for (size_t i = 0; caption != NULL && caption[i] != 0; i++) {
		fputc(caption[i] < 0x80 ? (int)caption[i] : '?', stderr);
	}
	if (showCode) {
		fprintf(stderr, ": 0x%08X", (unsigned)hresult);
	}
	fputc('\n', stderr);

	if (set > 5) {
		return 1; /* IDOK */
	}
	if (defaultButton > 2 || buttons[set][defaultButton] == 0) {
		defaultButton = 0;
	}
	return buttons[set][defaultButton];
}
