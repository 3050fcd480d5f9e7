/*
 * Stands in for the licence library dsslcw.dll on Linux/Mono. It always refuses: it lets LAService load it and
 * run, but its licence check never accepts a key and it grants no trial (its trial check reports the trial over).
 * Loaded through the kernel32 stand-in's LoadLibrary("dsslcw.dll"); entry points by ordinal, as LAControlThread
 * calls them: 35 hands out the licence check, 59 hands out the trial functions by number.
 */
#include <stddef.h>

#define TRIAL_OVER 0x80040210u /* LAControlThread's FreeTrialResult.TrialOver */

/* CheckLicense(byte[] key): the key is never accepted. */
static int check_license(const unsigned char *buf)
{
    (void)buf;
    return 0;
}

/* Trial check (function number 0): no trial is granted. */
static int free_trial_check(void)
{
    return (int)TRIAL_OVER;
}

/* Ordinal 35 (GetFunction): hands out the licence check. */
int ordinal_35(void **api)
{
    *api = (void *)&check_license;
    return 0;
}

/* Ordinal 59 (trial functions by number): only the trial check (0) exists; any other number gives none. */
int ordinal_59(unsigned int funcNum, void **api)
{
    *api = funcNum == 0 ? (void *)&free_trial_check : NULL;
    return 0;
}
