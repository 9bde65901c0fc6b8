/* Stand-in for the native MacMic library: a microphone whose user has granted access
   (status 3, authorized); a request answers granted from another thread, as the OS does. */
#include <pthread.h>
#include <stdbool.h>

typedef void (*RequestMicHandler)(bool granted);

int getMicAuthorizationStatus(void)
{
    return 3;
}

static void *answer(void *handler)
{
    ((RequestMicHandler)handler)(true);
    return NULL;
}

void requestMicAuthorization(RequestMicHandler handler)
{
    pthread_t thread;
    if (pthread_create(&thread, NULL, answer, (void *)handler) == 0)
        pthread_join(thread, NULL);
    else
        handler(true);
}
