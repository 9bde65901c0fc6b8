/* Stand-in for the native WebViewWrapper library: no window is drawn; a handle keeps the URL
   and the relative rectangle that the view would cover until it is hidden. */
#include <stdlib.h>
#include <string.h>

typedef struct
{
    char *url;
    float x, y, width, height;
} WebViewWrapper;

void *showWith(const char *url, float relativeX, float relativeY, float relativeWidth, float relativeHeight)
{
    WebViewWrapper *wrapper = malloc(sizeof(WebViewWrapper));
    wrapper->url = strdup(url != NULL ? url : "");
    wrapper->x = relativeX;
    wrapper->y = relativeY;
    wrapper->width = relativeWidth;
    wrapper->height = relativeHeight;
    return wrapper;
}

void hide(void *handle)
{
    WebViewWrapper *wrapper = handle;
    if (wrapper == NULL) return;
    free(wrapper->url);
    free(wrapper);
}
