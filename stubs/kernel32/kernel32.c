/*
 * Stand-in for the Windows host library kernel32.dll (outside code, not part of this project).
 * Only SetThreadExecutionState is here, for MineMex's SleepCoverage under Mono; the dllmap in
 * src/MineMex/MineMex.dll.config sends just that entry point to this library (libkernel32stub.so).
 * There is no power manager to tell: the state is remembered per thread, as on Windows.
 */
#include <stdint.h>

#define ES_SYSTEM_REQUIRED   0x00000001u
#define ES_DISPLAY_REQUIRED  0x00000002u
#define ES_USER_PRESENT      0x00000004u
#define ES_AWAYMODE_REQUIRED 0x00000040u
#define ES_CONTINUOUS        0x80000000u

static __thread uint32_t current_state = ES_CONTINUOUS;

/* Returns the previous state, or 0 for flags that are not execution states. */
uint32_t SetThreadExecutionState(uint32_t state)
{
    uint32_t previous = current_state;
    if (state & ~(ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED | ES_USER_PRESENT | ES_AWAYMODE_REQUIRED | ES_CONTINUOUS))
        return 0;

    /* Without ES_CONTINUOUS the call only resets the idle timers once; the state stays. */
    if (state & ES_CONTINUOUS)
        current_state = state;

    return previous;
}
