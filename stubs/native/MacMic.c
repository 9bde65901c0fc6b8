/* Stand-in for the native MacMic library: the microphone's authorization status comes from the
   environment variable MACMIC_STATUS (0 not asked yet, 1 restricted, 2 denied, 3 authorized;
   3 when unset). A request, made when the user was not asked yet, answers granted from another
   thread, as the OS does. */
#include <pthread.h>
#include <stdbool.h>
#include <stdlib.h>

typedef void (*RequestMicHandler)(bool granted);

int getMicAuthorizationStatus(void)
{
    const char *status = getenv("MACMIC_STATUS");
    return status != NULL && *status != '\0' ? atoi(status) : 3;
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
