/* Stand-in for the native functions of the DataEye analytics SDK that src/DCAgent.cs binds as
   "__Internal". Nothing is sent anywhere: each call prints its arguments on one line. The build
   compiles it into lib__Internal.so beside every program. */
#include <stdio.h>

void initDataEye(const char *appid, const char *channelId)
{
    printf("initDataEye %s %s\n", appid, channelId);
    fflush(stdout);
}

void payment(const char *orderId, const char *iapId, double currencyAmount,
             const char *currencyType, const char *paymentType)
{
    printf("payment %s %s %g %s %s\n", orderId, iapId, currencyAmount, currencyType, paymentType);
    fflush(stdout);
}
