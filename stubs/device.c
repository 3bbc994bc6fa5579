/*
 * Stand-in for the Pocket PC device the game was written for: the GAPI display
 * (gx.dll, GAPIwrap.dll), its hardware keys and the few coredll.dll calls the
 * code makes. The 240x320 5-6-5 frame buffer is shown on the top-left corner of
 * the X screen when an X display can be opened; without one it is only kept in
 * memory. The keys are read from the X keyboard. Mapped by PoRoBa.exe.config.
 */
#include <stdlib.h>
#include <stdint.h>
#include <pthread.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>

#define FB_W 240
#define FB_H 320

static uint16_t framebuffer[FB_W * FB_H];

/* One X connection for drawing, another for the keys, each behind its own lock,
   since the game draws and polls keys from different threads. */
static pthread_mutex_t draw_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *draw_dpy;
static int draw_tried;
static GC draw_gc;
static XImage *draw_img;
static unsigned long red_tab[32], green_tab[64], blue_tab[32];

static pthread_mutex_t key_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *key_dpy;
static int key_tried;

/* Places the top bits of an 8-bit channel value into a visual's colour mask. */
static unsigned long channel(unsigned v8, unsigned long mask)
{
	int shift = 0, bits = 0;
	if (mask == 0)
		return 0;
	while (!(mask & 1)) { mask >>= 1; shift++; }
	while (mask & 1) { mask >>= 1; bits++; }
	if (bits <= 8)
		return (unsigned long)(v8 >> (8 - bits)) << shift;
	return (unsigned long)v8 << (bits - 8) << shift;
}

/* Opens the drawing connection once; returns 0 when there is no usable display. */
static int draw_open(void)
{
	int scr, i;
	Visual *vis;
	XGCValues gv;

	if (draw_dpy)
		return 1;
	if (draw_tried)
		return 0;
	draw_tried = 1;
	draw_dpy = XOpenDisplay(NULL);
	if (!draw_dpy)
		return 0;
	scr = DefaultScreen(draw_dpy);
	vis = DefaultVisual(draw_dpy, scr);
	if (vis->class != TrueColor && vis->class != DirectColor) {
		XCloseDisplay(draw_dpy);
		draw_dpy = NULL;
		return 0;
	}
	draw_img = XCreateImage(draw_dpy, vis, DefaultDepth(draw_dpy, scr), ZPixmap, 0,
		NULL, FB_W, FB_H, 32, 0);
	if (!draw_img) {
		XCloseDisplay(draw_dpy);
		draw_dpy = NULL;
		return 0;
	}
	draw_img->data = calloc((size_t)draw_img->bytes_per_line, FB_H);
	for (i = 0; i < 32; i++) {
		red_tab[i] = channel((unsigned)(i << 3 | i >> 2), vis->red_mask);
		blue_tab[i] = channel((unsigned)(i << 3 | i >> 2), vis->blue_mask);
	}
	for (i = 0; i < 64; i++)
		green_tab[i] = channel((unsigned)(i << 2 | i >> 4), vis->green_mask);
	gv.subwindow_mode = IncludeInferiors;
	draw_gc = XCreateGC(draw_dpy, RootWindow(draw_dpy, scr), GCSubwindowMode, &gv);
	return 1;
}

/* Converts the frame buffer to the visual and draws it over the top-left of the screen. */
static void draw_show(void)
{
	int x, y;
	uint16_t *src = framebuffer;

	for (y = 0; y < FB_H; y++)
		for (x = 0; x < FB_W; x++, src++)
			XPutPixel(draw_img, x, y,
				red_tab[*src >> 11] | green_tab[(*src >> 5) & 63] | blue_tab[*src & 31]);
	XPutImage(draw_dpy, DefaultRootWindow(draw_dpy), draw_gc, draw_img, 0, 0, 0, 0, FB_W, FB_H);
	XFlush(draw_dpy);
}

/* gx.dll #8 */
int GXOpenDisplay(void *hwnd, unsigned flags)
{
	(void)hwnd;
	(void)flags;
	return 1;
}

/* gx.dll #2: drops the X connection; the next GXEndDraw opens it again. */
int GXCloseDisplay(void)
{
	pthread_mutex_lock(&draw_lock);
	if (draw_dpy) {
		XFreeGC(draw_dpy, draw_gc);
		XDestroyImage(draw_img);
		XCloseDisplay(draw_dpy);
		draw_dpy = NULL;
	}
	draw_tried = 0;
	pthread_mutex_unlock(&draw_lock);
	return 1;
}

/* gx.dll #1: 240x320 pixels of 16 bits, 240 pixels a row. */
void *GXBeginDraw(void)
{
	return framebuffer;
}

/* gx.dll #4 */
int GXEndDraw(void)
{
	pthread_mutex_lock(&draw_lock);
	if (draw_open())
		draw_show();
	pthread_mutex_unlock(&draw_lock);
	return 1;
}

/* GAPIwrap.dll */
struct GXDisplayProperties {
	uint32_t cxWidth;
	uint32_t cyHeight;
	int32_t cbxPitch;
	int32_t cbyPitch;
	int32_t cBPP;
	uint32_t ffFormat;
};

void GXGetDisplayProperties(struct GXDisplayProperties *p)
{
	p->cxWidth = FB_W;
	p->cyHeight = FB_H;
	p->cbxPitch = 2;
	p->cbyPitch = FB_W * 2;
	p->cBPP = 16;
	p->ffFormat = 0x80; /* kfDirect565 */
}

/* coredll.dll */
void *GetCapture(void)
{
	return (void *)1;
}

void *LocalAlloc(unsigned flags, unsigned bytes)
{
	(void)flags;
	return calloc(1, bytes ? bytes : 1);
}

void *LocalFree(void *mem)
{
	free(mem);
	return NULL;
}

/* High bit set while the hardware key with Windows virtual-key code vk is down. */
short GetAsyncKeyState(int vk)
{
	KeySym sym;
	KeyCode code;
	char keys[32];
	short state = 0;

	switch (vk) {
	case 0x25: sym = XK_Left; break;
	case 0x26: sym = XK_Up; break;
	case 0x27: sym = XK_Right; break;
	case 0x28: sym = XK_Down; break;
	case 0x0D: sym = XK_Return; break;
	case 0xC1: sym = XK_F1; break;
	case 0xC2: sym = XK_F2; break;
	case 0xC3: sym = XK_F3; break;
	case 0xC4: sym = XK_F4; break;
	default: return 0;
	}
	pthread_mutex_lock(&key_lock);
	if (!key_dpy && !key_tried) {
		key_tried = 1;
		key_dpy = XOpenDisplay(NULL);
	}
	if (key_dpy) {
		code = XKeysymToKeycode(key_dpy, sym);
		if (code != 0) {
			XQueryKeymap(key_dpy, keys);
			if (keys[code >> 3] & (1 << (code & 7)))
				state = (short)0x8000;
		}
	}
	pthread_mutex_unlock(&key_lock);
	return state;
}
